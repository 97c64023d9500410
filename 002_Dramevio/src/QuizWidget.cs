/*
 * Runs one quiz screen: a question, up to four answer buttons, a confirm button, a timer bar and a
 * row of per-question indicators. Init creates the indicators, Show fills in a question, and a
 * caller moves through questions with NextQuestion and SetAnswerCorrect. Clicking an answer
 * selects it, or clears it if it was already selected, and Confirm passes the current choice to
 * OnQuizConfirmClick. Hide destroys the indicators, so Init must run again before the next quiz.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Dramevio.UI;

public class QuizWidget : Widget
{
	#region events
	public Action<QuizWidgetAnswer> OnQuizConfirmClick;
	#endregion

	#region params
	[SerializeField] private UIProgressBar _timer;
	[SerializeField] private UILabel _questionLabel;

	[SerializeField] private UILabel _titleLabel;

	[SerializeField] private UIButton _confirmButton;
	[SerializeField] private UISpriteExt _confirmSprite;
	[SerializeField] private UILabel _confirmLabel;

	[SerializeField] private UIGrid _indicatorsGrid;
	[SerializeField] private GameObject _indicatorPref;
	[SerializeField] private UISprite _indicatorsLine;

	[SerializeField] private Color _correctAnswerColor;
	[SerializeField] private Color _incorrectAnswerColor;

	[SerializeField] private QuizWidgetAnswer[] answers = new QuizWidgetAnswer[4];

	private QuizWidgetAnswer _currAnswer;

	/// <summary>
	/// Starts at int.MinValue so the first NextQuestion call always counts as a change.
	/// </summary>
	private int _currQuestion = int.MinValue;

	private List<QuizWidgetAnswerIndicator> indicatorsList;
	#endregion

	#region properties
	public float Timer 
	{ 
		set
        {
            _timer.value = value;
            // Runs from the incorrect colour at 0 to the correct colour at 1; 0.5 gives an even
            // mix.
            _timer.foregroundWidget.color = Color.Lerp(_incorrectAnswerColor, _correctAnswerColor, value);
        }
    }

	//for debug only
	public QuizWidgetAnswer GetRightAnswerForDebug
	{
		get 
		{
			// Clicks the first right answer as a side effect. If that answer is already selected,
			// the toggle clears it and null is returned. First throws when no answer is marked
			// right.
			QuizAnswer_OnRelease(answers.First(x => x.IsRight));
			return _currAnswer;
		}
	}
	#endregion
	
	#region public methods
	public void Init(int count) 
	{
		indicatorsList = new List<QuizWidgetAnswerIndicator>(count);

		for(int i = 0; i < count; i++)
		{
			GameObject go = NGUITools.AddChild(_indicatorsGrid.gameObject, _indicatorPref);
			QuizWidgetAnswerIndicator indicator = go.GetComponent<QuizWidgetAnswerIndicator>();
			indicatorsList.Add(indicator);
			NGUITools.SetActive(indicator.gameObject, true);

			indicator.State = QuizWidgetAnswer.AnswerState.None;
		}

		_indicatorsGrid.repositionNow = true;
		// The line spans from the first cell centre to the last: 5 indicators with a cellWidth of
		// 40 give 4 × 40 = 160.
		_indicatorsLine.width = (count - 1) * (int)_indicatorsGrid.cellWidth;
	}

	public void Show(string titleText, string questionText, string[] answersText, string rightAnswer)
	{
		_titleLabel.text = titleText;
		_questionLabel.text = questionText;

		// Detaches every answer first, so the subscriptions below never stack up across questions.
		HideAnswers();

		// Only as many buttons as there are texts are shown; more than four texts would run past
		// the answers array.
		for(int i = 0; i < answersText.Length; i++)
		{
			answers[i].Set(answersText[i], (answersText[i] == rightAnswer));

			NGUITools.SetActive(answers[i].gameObject, true);

			answers[i].OnQuizAnswerRelease += QuizAnswer_OnRelease;
		}

		SetConfirmButtonActive(false);
		_currAnswer = null;
		Show();
	}

	private void QuizAnswer_OnRelease(QuizWidgetAnswer qwa)
	{
		// Selecting clears any earlier choice, so at most one answer is selected at a time.
		if(qwa.State == QuizWidgetAnswer.AnswerState.None)
		{
			if(_currAnswer != null)
			{
				_currAnswer.State = QuizWidgetAnswer.AnswerState.None;
			}

			qwa.State = QuizWidgetAnswer.AnswerState.Selected;
			_currAnswer = qwa;

			SetConfirmButtonActive(true);
		}
		else
		{
			qwa.State = QuizWidgetAnswer.AnswerState.None;
			_currAnswer = null;

			SetConfirmButtonActive(false);
		}
	}

	public void ConfirmButtonClick()
	{
		// Fires with whatever is selected, which may be null.
		if(OnQuizConfirmClick != null)
			OnQuizConfirmClick(_currAnswer);
		SetConfirmButtonActive(false);
	}

	public void SetAnswerCorrect()
	{
		// An indicator for an unanswered question also counts as incorrect.
		indicatorsList[_currQuestion].State = _currAnswer == null || !_currAnswer.IsRight ? 
			QuizWidgetAnswer.AnswerState.Incorrect : 
			QuizWidgetAnswer.AnswerState.Correct;

		if(_currAnswer != null)
		{
			if(_currAnswer.IsRight)
			{
				_currAnswer.State = QuizWidgetAnswer.AnswerState.Right;
			}
			else
			{
				_currAnswer.State = QuizWidgetAnswer.AnswerState.Wrong;
			}
		}
	}

	public void NextQuestion(int questionNumber)
	{
		if(_currQuestion != questionNumber)
		{
			_currQuestion = questionNumber;
			
			// questionNumber must be a valid index into the indicators built by Init.
			indicatorsList[_currQuestion].State = QuizWidgetAnswer.AnswerState.Selected;
		}
	}
    #endregion
    #region private methods
    private void HideAnswers()
	{
		foreach (var answer in answers) 
		{
			answer.OnQuizAnswerRelease -= QuizAnswer_OnRelease;
			NGUITools.SetActive(answer.gameObject, false);
		}

		SetConfirmButtonActive(false);
	}

    public void CheckmarkToggle(bool state)
    {
        // Stores the state in isRTL, which is not declared in this class.
        isRTL = state;
    }

	private void SetConfirmButtonActive(bool isActive)
	{
		// The disabled collider is what blocks confirming, and the colour change only shows that
		// state.
		_confirmButton.GetComponent<Collider>().enabled = isActive;
		_confirmSprite.color = !isActive ? GameUIColors.DisableColor : GameUIColors.InactiveColor;
		_confirmLabel.color = !isActive ? GameUIColors.DisableColor : GameUIColors.InactiveColor;
	}
	#endregion
    #region public override methods
	public override void Hide ()
	{
		foreach (var indicator in indicatorsList) 
		{
			Destroy(indicator.gameObject);
		}

		indicatorsList.Clear();

		base.Hide ();
	}
	#endregion
}
