using UnityEngine;

/// <summary>
/// One question's dot on the quiz's progress line, coloured by the question's state.
/// </summary>
public class QuizWidgetAnswerIndicator : MonoBehaviour
{
    [SerializeField] private UISprite _sprite;
    [SerializeField] private Color _noneColor;
    [SerializeField] private Color _currentColor;
    [SerializeField] private Color _correctColor;
    [SerializeField] private Color _incorrectColor;

    public QuizWidgetAnswer.AnswerState State
    {
        set { _sprite.color = QuizWidgetAnswer.StateColor(value, _noneColor, _currentColor, _correctColor, _incorrectColor); }
    }
}
