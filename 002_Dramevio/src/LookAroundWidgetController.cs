/*
 * Factory for look-around widgets, inheriting all behaviour from WidgetFactoryComp.
 */
using UnityEngine;

public class LookAroundWidgetController : WidgetFactoryComp
{
}
