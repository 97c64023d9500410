/*
 * Shows remaining time as a sprite fill ratio and a rounded number; setting MaxTime reapplies the
 * stored current time against the new maximum.
 */
using Languages;
using UnityEngine;

public class CountdownWidget : Widget
{
	[SerializeField]
	private UILabel _countdownLabel;
	[SerializeField]
	private UISprite _countdownSprite;

	private float _currentTime;
	private float _maxTime;
	public float MaxTime
	{
		set
		{
			_maxTime = value;
			CurrentTime = _currentTime;
		}
	}

	public float CurrentTime
	{
		set
		{
			_currentTime = value;
			// E.g. 7.6 of 10 gives fill 0.76 and text 8.
			_countdownSprite.fillAmount = value/_maxTime;
			_countdownLabel.text = Mathf.Round (value).ToString();
		}
	}
}
