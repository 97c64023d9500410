/*
 * Factory for countdown widgets; all creation logic lives in WidgetFactoryComp.
 */
using Languages;
using UnityEngine;

public class CountdownWidgetController : WidgetFactoryComp
{
}
