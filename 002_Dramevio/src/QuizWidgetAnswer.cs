using System;
using UnityEngine;

/// <summary>
/// One answer button of the quiz. Set shows its text and clears its state; each state has its own
/// background colour. Releasing a press on it raises OnQuizAnswerRelease with itself.
/// </summary>
public class QuizWidgetAnswer : MonoBehaviour
{
    /// <summary>
    /// Selected is the learner's pick; Right and Wrong mark a confirmed answer, Correct and
    /// Incorrect a question's indicator.
    /// </summary>
    public enum AnswerState
    {
        None,
        Selected,
        Correct,
        Incorrect,
        Right,
        Wrong
    }

    public event Action<QuizWidgetAnswer> OnQuizAnswerRelease;

    [SerializeField] private UILabel _label;
    [SerializeField] private UISprite _background;
    [SerializeField] private Color _noneColor;
    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _rightColor;
    [SerializeField] private Color _wrongColor;

    private AnswerState _state;

    public bool IsRight { get; private set; }

    public AnswerState State
    {
        get { return _state; }
        set
        {
            _state = value;
            _background.color = StateColor(value, _noneColor, _selectedColor, _rightColor, _wrongColor);
        }
    }

    public void Set(string text, bool isRight)
    {
        _label.text = text;
        IsRight = isRight;
        State = AnswerState.None;
    }

    /// <summary>
    /// Right and Correct share one colour, Wrong and Incorrect the other.
    /// </summary>
    public static Color StateColor(AnswerState state, Color none, Color selected, Color right, Color wrong)
    {
        switch (state)
        {
            case AnswerState.Selected:
                return selected;
            case AnswerState.Correct:
            case AnswerState.Right:
                return right;
            case AnswerState.Incorrect:
            case AnswerState.Wrong:
                return wrong;
            default:
                return none;
        }
    }

    private void OnPress(bool isPressed)
    {
        if (!isPressed && OnQuizAnswerRelease != null)
        {
            OnQuizAnswerRelease(this);
        }
    }
}
