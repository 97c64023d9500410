using UnityEngine;

/// <summary>
/// Creates a TensionWidget and shows it on the given target.
/// </summary>
public class TensionWidgetController : WidgetFactoryComp {
	public TensionWidget CreateWidget(Transform target) {
		var widget = CreateWidget() as TensionWidget;
		widget.Show(target);
		return widget;
	}
}
