/// <summary>
/// Creates a DragDirectionWidget and shows it between a target and a direction point.
/// </summary>
public class DragDirectionWidgetController : WidgetFactoryComp {
	public DragDirectionWidget CreateWidget(UnityEngine.Transform target, UnityEngine.Transform directionPoint) {
		var widget = CreateWidget() as DragDirectionWidget;
		widget.Show(target, directionPoint);
		return widget;
	}
}
