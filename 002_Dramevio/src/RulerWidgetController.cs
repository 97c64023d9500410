/*
 * Adds no members of its own; all its behaviour comes from the inherited factory base class.
 */
using UnityEngine;

public class RulerWidgetController : WidgetFactoryComp
{
}
