/// <summary>
/// Empty subclass; all behaviour is inherited from WidgetFactoryComp.
/// </summary>
public class QuizWidgetController : WidgetFactoryComp {
}
