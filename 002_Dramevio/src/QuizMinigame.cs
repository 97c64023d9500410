/*
 * Runs a timed multiple-choice quiz loaded from a JSON resource. OnMinigameStart loads and
 * shuffles the questions, hides the video button, disables the mentor button, opens the quiz
 * widget and shows the first question. Each question appears with localized text, optionally
 * shuffled answers and a 30-second timer. Confirming, whether by the player or by the timer
 * running out, records the result. ShowNextQuestion then reveals the answer for one second and
 * moves on. After the last question, the accumulated right-answer fraction becomes Score and the
 * game stops, and OnMinigameStop restores the HUD buttons and releases the timer.
 */
using System.Collections.Generic;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using UnityEngine;
using System.Collections;
using Dramevio.GameEntity.Variables;
using Dramevio.Common.Utils;
using Dramevio.Common.DataManagment.Receivers;

[System.Serializable]
public class RegularQuizDataResopnse
{
    public RegularQuizData quiz { get; set; }
}

[System.Serializable]
public class RegularQuizData
{
    public string localization;
    public string quizKey;
    public string titleKey;

    public List<RegularQuizQuestionData> questions;
}

[System.Serializable]
public class RegularQuizQuestionData
{
    public string questionKey;
    public float score;
    /// <summary>
    /// Either the text of the answer that keeps its place during shuffling, or "all" to disable
    /// shuffling.
    /// </summary>
    public string freezePosition;
    public string answer;
    public string[] answers;
}

[Name("Quiz"), Category("Minigames/Basic")]
public class QuizMinigame : Dramevio.Hospitality.Lessons.Minigame
{
    public ResourceVar quizID;
    private RegularQuizData _quizData;

    GameUIScene _gameUIScene;

    int _index;
    List<int> _questionsScore;

    QuizWidget _quizWidget;

    float _secondToAnswer = 30f;

    float _rightAnswersScore = 0;

    Dramevio.Common.DataManagment.Receivers.ResourceJsonReceiver<RegularQuizDataResopnse> _requestCommand;
    Timer _timer;

    private void Load()
    {
        Dramevio.Common.Resources.Resource res = quizID.Resource;
        // When deserialization yields null, _quizData stays null and OnMinigameStart stops the
        // game with an error.
        RegularQuizDataResopnse response = Dramevio.Common.Utils.Json.DeserializeFromString<RegularQuizDataResopnse>(res.DataAsString);
        if (response != null)
        {
            _quizData = response.quiz;
            // Question order is randomized on every load.
            _quizData.questions.Shuffle();
        }
    }

    protected override List<string> OnSetSerialized(Dictionary<string, string> prms)
    {
        // The "_quizID" key must be present, or the dictionary indexer throws.
        quizID = new ResourceVar(prms["_quizID"]);
        return null;
    }

    private float _answerScore;

    protected override void OnMinigameStart()
    {
        Load();

        _gameUIScene = UnitySingleton<AppNavigationService.NavigationService>.Instance.GetLoadedScene<GameUIScene>();
        var factory = FindObjectOfType<QuizWidgetController>();


        _gameUIScene.gameHUD.SetButtonActive(HudButton.Video, false);

        _gameUIScene.gameHUD.SetButtonEnabled(HudButton.Mentor, false);

        _quizWidget = factory.ShowInstance() as QuizWidget;

        _index = 0;
        Score = 0;

        _questionsScore = new List<int>();

        // This check comes after the widget is shown and the HUD is changed, so the Stop call
        // finds _gameUIScene and _quizWidget set when OnMinigameStop undoes those changes.
        if (_quizData == null)
        {
            Debug.LogError("Quiz data wasn't loaded!");
            Stop();
            return;
        }

        _quizWidget.Init(_quizData.questions.Count);
        // Each right answer is worth 1/N of the total: with 4 questions, that is 0.25.
        _answerScore = 1f / _quizData.questions.Count;

        NextQuestion(_index);
    }

    protected override void OnMinigameStop()
    {
        _gameUIScene.gameHUD.SetButtonEnabled(HudButton.Mentor, true);

        _gameUIScene.gameHUD.SetButtonActive(HudButton.Video, true);

        UnitySingleton<TimeKeeper>.Instance.UnRegister("QuizWidget");
        _quizWidget.Hide();
        _quizWidget.OnQuizConfirmClick -= QuizWidget_OnAnswerConfirm;
    }

    private void NextQuestion(int index)
    {
        // One timer is registered under "QuizWidget" and reused for every question; OnMinigameStop
        // unregisters it.
        if (_timer == null)
        {
            _timer = UnitySingleton<TimeKeeper>.Instance.Register<Timer>("QuizWidget");
        }

        if (index < _quizData.questions.Count)
        {
            _quizWidget.NextQuestion(index);

            RegularQuizQuestionData questiondata = _quizData.questions[index];

            // int.MinValue means no frozen answer, -1 means all answers stay in place, and any
            // other value is the index of the frozen answer.
            int freezedIndex = int.MinValue;
            if (!string.IsNullOrEmpty(_quizData.questions[index].freezePosition))
            {
                for (int i = 0; i < questiondata.answers.Length; i++)
                {
                    if (_quizData.questions[index].freezePosition == questiondata.answers[i])
                    {
                        freezedIndex = i;
                    }
                    else if (_quizData.questions[index].freezePosition == "all")
                    {
                        freezedIndex = -1;
                    }
                }
            }

            if (freezedIndex != -1)
            {
                questiondata.answers.Shuffle();

                // After shuffling, the frozen answer is swapped back to its original index.
                if ((freezedIndex >= 0) && (questiondata.answers[freezedIndex] != _quizData.questions[index].freezePosition))
                {
                    for (int i = 0; i < questiondata.answers.Length; i++)
                    {
                        if (_quizData.questions[index].freezePosition == questiondata.answers[i])
                        {
                            string swap = questiondata.answers[i];
                            questiondata.answers[i] = questiondata.answers[freezedIndex];
                            questiondata.answers[freezedIndex] = swap;

                            break;
                        }
                    }
                }
            }

            // Answers are stored as localization keys and resolved to display text here.
            string[] answers = new string[questiondata.answers.Length];
            for (int i = 0; i < answers.Length; i++)
            {
                answers[i] = LocalizedStringVar.GetValue(questiondata.answers[i]);
            }

            string question = LocalizedStringVar.GetValue(questiondata.questionKey);
            string title = LocalizedStringVar.GetValue(_quizData.titleKey);
            _quizWidget.Show(title, question, answers, LocalizedStringVar.GetValue(questiondata.answer));

            // The handler is subscribed once per question, and QuizWidget_OnAnswerConfirm removes
            // it before the next question is shown.
            _quizWidget.OnQuizConfirmClick += QuizWidget_OnAnswerConfirm;

            // The timer runs from 0 to _secondToAnswer and reports every 0.05 seconds.
            _timer.updateRate = 0.05f;
            _timer.OnTimeChanged += timer_OnTimeChanged;
            _timer.Start(0, _secondToAnswer);
        }
        else
        {
            // With maxScore 10 and 3 of 4 answers right, 0.75 × 10 = 7.5, which rounds up to 8.
            Score = Mathf.Clamp(Mathf.CeilToInt(maxScore * _rightAnswersScore), 0, maxScore);
            Stop();
        }
    }

    private void timer_OnTimeChanged(object sender, TimerEventArgs e)
    {
        // On timeout the widget's own confirm is triggered, so the answer goes through
        // QuizWidget_OnAnswerConfirm; otherwise the bar shows the fraction of time left, for
        // example 15 of 30 seconds gives 0.5.
        if (e.elapsed > _secondToAnswer)
        {
            _quizWidget.Timer = 0;
            _timer.Stop();
            _quizWidget.ConfirmButtonClick();
        }
        else
            _quizWidget.Timer = e.left / _secondToAnswer;
    }

    void QuizWidget_OnAnswerConfirm(QuizWidgetAnswer answer)
    {
        _quizWidget.OnQuizConfirmClick -= QuizWidget_OnAnswerConfirm;
        if (_timer != null)
        {
            _timer.OnTimeChanged -= timer_OnTimeChanged;
            _timer.Stop();
        }

        // A null answer, which the debug wrong path passes, counts as wrong.
        if (answer == null || !answer.IsRight)
        {
            _questionsScore.Add(0);
        }

        else
        {
            // On the last question, any shortfall below 1 in the questions' score fields is added
            // to the per-answer value: 4 questions of score 0.2 sum to 0.8, so the last right
            // answer is worth 0.25 + 0.2 = 0.45.
            if (_index == _quizData.questions.Count - 1)
            {
                float sum = 0;
                for (int i = 0; i < _quizData.questions.Count; i++)
                {
                    sum += _quizData.questions[i].score;
                }

                if (sum < 1)
                {
                    _answerScore += 1 - sum;
                }
            }

            _rightAnswersScore += _answerScore;

            // Per-question points are truncated to an int: maxScore 10 at 0.25 gives 2.
            _questionsScore.Add((int)(maxScore * _answerScore));
        }

        CoroutinesManager.Async(ShowNextQuestion());
    }

    IEnumerator ShowNextQuestion()
    {
        // Shows the right answer for one second before the index advances.
        _quizWidget.SetAnswerCorrect();
        yield return new WaitForSeconds(1.0f);

        NextQuestion(++_index);
    }

    public override void OnDebugFinishRight()
    {
        QuizWidget_OnAnswerConfirm(_quizWidget.GetRightAnswerForDebug);
    }

    public override void OnDebugFinishWrong()
    {
        QuizWidget_OnAnswerConfirm(null);
    }
}
