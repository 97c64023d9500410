/*
 * One legend row pairing a coloured sprite swatch with a text label, both exposed as properties.
 */
using UnityEngine;

public class ColorLegendItem : MonoBehaviour {
	[SerializeField]
	private UISprite _colorSprite;
	[SerializeField]
	private UILabel _label;

	public Color Color {
		get { return _colorSprite.color; }
		set { _colorSprite.color = value; }
	}

	public string Label {
		get { return _label.text; }
		set { _label.text = value; }
	}
}
