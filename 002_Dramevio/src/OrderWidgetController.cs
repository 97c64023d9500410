/// <summary>
/// Adds no members of its own; all its behaviour comes from the inherited factory base class.
/// </summary>
public class OrderWidgetController : WidgetFactoryComp
{
}
