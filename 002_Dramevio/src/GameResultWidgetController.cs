/// <summary>
/// Factory for game result widgets, relying wholly on WidgetFactoryComp.
/// </summary>
public class GameResultWidgetController : WidgetFactoryComp {
}
