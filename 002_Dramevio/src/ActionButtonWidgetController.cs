/*
 * Creates an ActionButtonWidget from the base factory and immediately shows it on a target with
 * the given sprite.
 */
using UnityEngine;

public class ActionButtonWidgetController : WidgetFactoryComp {
	public ActionButtonWidget CreateWidget(Transform target, UIAtlas atlas, string spriteName) {
		var widget = CreateWidget() as ActionButtonWidget;
		widget.Show(target, atlas, spriteName);
		return widget;
	}
}
