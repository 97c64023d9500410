/*
 * Factory for complete button widgets, inheriting everything from WidgetFactoryComp.
 */
using UnityEngine;

public class CompleteButtonWidgetController : WidgetFactoryComp {
}
