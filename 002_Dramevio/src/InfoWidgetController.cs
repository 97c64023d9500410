/// <summary>
/// Factory for info widgets, with all logic inherited from WidgetFactoryComp.
/// </summary>
public class InfoWidgetController : WidgetFactoryComp {
}
