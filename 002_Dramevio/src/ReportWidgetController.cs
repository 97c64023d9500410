/// <summary>
/// Factory for report widgets, adding nothing to the WidgetFactoryComp base.
/// </summary>
public class ReportWidgetController : WidgetFactoryComp {
}
