/*
 * Factory for counter widgets, adding nothing to the WidgetFactoryComp base.
 */
using UnityEngine;

public class CounterWidgetController : WidgetFactoryComp
{
}
