/*
 * Factory for tooltip widgets, with all behaviour from WidgetFactoryComp.
 */
using UnityEngine;

public class TooltipWidgetController : WidgetFactoryComp {
}
