/*
 * Factory for card-select widgets, relying entirely on WidgetFactoryComp.
 */
using UnityEngine;

public class CardsSelectWidgetController : WidgetFactoryComp {
}
