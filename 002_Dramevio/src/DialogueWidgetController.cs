/// <summary>
/// Factory for dialogue widgets whose behaviour comes wholly from WidgetFactoryComp.
/// </summary>
public class DialogueWidgetController : WidgetFactoryComp {
}
