/*
 * Adds nothing to WidgetFactoryComp; all behaviour comes from the base class.
 */
using UnityEngine;

public class NavigationWidgetController : WidgetFactoryComp
{
}
