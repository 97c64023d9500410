using System;

/// <summary>
/// Carries the ActionKey of the button that was clicked.
/// </summary>
public class SelectedActionEventArgs : EventArgs
{
	public string ActionKey { get; set; }
}
