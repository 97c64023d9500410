/// <summary>
/// Factory for action progress widgets; all behaviour comes from WidgetFactoryComp.
/// </summary>
public class ActionProgressWidgetController : WidgetFactoryComp {
}
