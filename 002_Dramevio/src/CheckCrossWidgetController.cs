/// <summary>
/// Creates a CheckCrossWidget and shows it over a target with a given sprite.
/// </summary>
public class CheckCrossWidgetController : WidgetFactoryComp {
	public CheckCrossWidget CreateWidget(UnityEngine.Transform target, UIAtlas atlas, string spriteName) {
		var widget = CreateWidget() as CheckCrossWidget;
		widget.Show(target, atlas, spriteName);
		return widget;
	}
}
