/// <summary>
/// Factory for inspect items widgets, using WidgetFactoryComp behaviour unchanged.
/// </summary>
public class InspectItemsWidgetController : WidgetFactoryComp {
}
