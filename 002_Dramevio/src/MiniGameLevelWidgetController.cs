/*
 * Factory for minigame level widgets, with behaviour from WidgetFactoryComp.
 */
using UnityEngine;

public class MiniGameLevelWidgetController : WidgetFactoryComp
{
}
