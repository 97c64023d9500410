/// <summary>
/// Factory for game HUD widgets, with behaviour supplied by WidgetFactoryComp.
/// </summary>
public class GameHUDWidgetController : WidgetFactoryComp {
}
