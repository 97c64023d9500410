/*
 * Subclass of WidgetFactoryComp that adds no members of its own.
 */
using UnityEngine;

public class SequenceWidgetController : WidgetFactoryComp
{

}
