/// <summary>
/// Factory for game points widgets, adding no members to WidgetFactoryComp.
/// </summary>
public class GamePointsWidgetController : WidgetFactoryComp {
}
