/// <summary>
/// Factory for server choice widgets, with no members of its own.
/// </summary>
public class ChooseServerWidgetController : WidgetFactoryComp {
}
