/*
 * Factory for hint widgets; everything is inherited from WidgetFactoryComp.
 */
using UnityEngine;

public class HintWidgetController : WidgetFactoryComp {
}
