/// <summary>
/// Creates a FillWidget and shows it on a target with a maximum value and liquid name.
/// </summary>
public class FillWidgetController : WidgetFactoryComp {
	public FillWidget CreateWidget(UnityEngine.Transform target, int maxValue, string liquidName) {
		var widget = CreateWidget() as FillWidget;
		widget.Show(target, maxValue, liquidName);
		return widget;
	}
}
