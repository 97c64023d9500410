using UnityEngine;
using System;

/// <summary>
/// A single action button: it exposes its label text and rest sprite, and raises OnSelected with
/// its ActionKey when clicked.
/// </summary>
public class SelectActionButton : MonoBehaviour {
	[SerializeField]
	private UIButton _uiButton;

	[SerializeField]
	private UILabel _uiLable;

	public string Text
	{
		get
		{
			return _uiLable.text;
		}

		set
		{
			_uiLable.text = value;
		}
	}

	public string SpriteKey
	{
		get
		{
			return _uiButton.normalSprite;
		}

		set
		{
			_uiButton.normalSprite = value;
		}
	}

	public string ActionKey { get; set; }

	public event EventHandler<SelectedActionEventArgs> OnSelected;

	// Use this for initialization
	void Start () {
		// Falls back to a UIButton on the same object only when none was assigned. This happens in
		// Start, so not before then.
		if (!_uiButton)
		{
			_uiButton = GetComponent<UIButton>();
		}	
	}

	public void ClickHahdler()
	{
		// With no subscribers, a click does nothing.
		if (OnSelected != null)
		{
			OnSelected(this, new SelectedActionEventArgs()
			{
				ActionKey = ActionKey
			});
		}
	}
}
