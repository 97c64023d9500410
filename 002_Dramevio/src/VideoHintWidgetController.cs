/*
 * Factory for video hint widgets, inheriting everything from WidgetFactoryComp.
 */
using UnityEngine.UI;

public class VideoHintWidgetController : WidgetFactoryComp {
}
