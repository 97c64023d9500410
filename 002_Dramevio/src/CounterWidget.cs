/*
 * Exposes a counter's icon sprite name, write-only, and its text label as properties.
 */
using UnityEngine;

public class CounterWidget : Widget
{
	[SerializeField]
	private UISprite _iconSprite;
	[SerializeField]
	private UILabel _textLabel;
	public string IconSpriteName {set { _iconSprite.spriteName = value; }}
	public string Text {
		get { return _textLabel.text; }
		set { _textLabel.text = value; }
	}
}
