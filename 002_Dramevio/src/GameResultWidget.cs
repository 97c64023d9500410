/*
 * Result panel that shows score, points, lesson name and an animated star fill, then returns
 * control through a continue or replay callback. Each Show overload stores its labels and
 * callbacks; the two that take a star ratio also start the FillStars coroutine. A button handler
 * stops that animation, resets the stars, hides the panel and runs its stored callback once.
 */
using UnityEngine;
using System.Collections;

public class GameResultWidget : Widget {

	[SerializeField]
	UILabel _lsnNameLabel;
	[SerializeField]
	UILabel _btnLabel;
	[SerializeField]
	UILabel _scoreLabel;
	[SerializeField]
	UILabel _pointsLabel;
	[SerializeField]
	UISprite[] _stars;

	System.Action _contCallback;
	System.Action _replCallback;

	float _starsRatio = 4;

	public string LessonName { set { _lsnNameLabel.text = value; } }

	public string Score { set { _scoreLabel.text = value; } }

	public string Points { set { _pointsLabel.text = value; } }

	public string BtnText { set { _btnLabel.text = value; } }

	/// <summary>
	/// The clamp keeps the star index FillStars computes at 3 or lower.
	/// </summary>
	public float StarsRatio { set { _starsRatio = Mathf.Clamp(value, 0, 3.99f); } }

	public void Show (string score, string btnText, System.Action callback) {
		_contCallback = callback;
		Score = score;
		BtnText = btnText;
		Show ();
	}

	public void Show (string score, float starsRatio, System.Action contCallback)
	{
		Show ();
		Score = score;
		StarsRatio = starsRatio;
		_contCallback = contCallback;
		StartCoroutine (FillStars ());
	}

	public void Show(string lessonName, string score, string poins, float starsRatio, System.Action contCallback, System.Action replCallback)
	{
		Show ();
		Score = score;
		Points = poins;
		LessonName =  lessonName;
		StarsRatio = starsRatio;
		_contCallback = contCallback;
		_replCallback = replCallback;
		StartCoroutine (FillStars ());
	}

	public IEnumerator FillStars()
	{
		float currRatio = 0;
		int currIndex = 0;
		float truncRatio = 0;

		// Each 0.05 step fills the current star by 0.05, so a ratio of 1.5 takes 30 steps: 20 on
		// star 0, then 10 on star 1.
		while (currRatio < _starsRatio) {
			// Rounding to hundredths absorbs drift from repeated float additions, so a sum such as
			// 0.99999 counts as 1.0 and filling moves to the next star on the right step.
			truncRatio = Mathf.Round (currRatio * 100) / 100;
			currIndex = (int)truncRatio;
			_stars [currIndex].fillAmount += 0.05f;
			currRatio += 0.05f;
			yield return new WaitForSeconds (0.001f);
		}
	}

	public void ResetStarsFilling()
	{
		for (int i = 0; i < _stars.Length; i++) {
			_stars [i].fillAmount = .01f;
		}
	}

	public void OKBtnClick()
	{
		// Stopping FillStars first keeps it from adding fill after the reset below.
		StopAllCoroutines ();
		ResetStarsFilling ();
		Hide ();
		if (_contCallback != null) {
			System.Action callback = _contCallback;
			// Cleared before use, so each callback runs once per Show.
			_contCallback = null;
			callback.Invoke();
		}
	}

	public void ReplayBtnClick()
	{
		StopAllCoroutines ();
		ResetStarsFilling ();
		Hide ();
		if (_replCallback != null) {
			System.Action callback = _replCallback;
			_replCallback = null;
			callback.Invoke();
		}
	}
}
