/*
 * Factory for game message widgets; creation is handled by WidgetFactoryComp.
 */
using UnityEngine;

public class GameMessageWidgetController : WidgetFactoryComp
{
}
