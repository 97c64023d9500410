/*
 * Hint popup that sets its label text and then shows itself.
 */
using UnityEngine;

public class HintWidget : Widget {

	[SerializeField]
	UILabel _textLabel;

	public string Text { set { _textLabel.text = value; } }

	public void Show(string text) {
		Text = text;
		Show ();
	}
}
