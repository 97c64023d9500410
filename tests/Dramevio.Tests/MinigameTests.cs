using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppNavigationService;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using Dramevio.Common.Utils;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class MinigameTests : World
    {
        /// <summary>A widget controller of a scene with its widget prefab, wired as the prefab would be.</summary>
        private static TWidget Controller<TController, TWidget>(Action<TWidget> wire = null) where TController : WidgetFactoryComp where TWidget : Widget
        {
            var prefab = Prefab.Make(wire);
            Prefab.Make<TController>(c => Prefab.Set(c, "_widgetPref", prefab.gameObject));
            return prefab;
        }

        /// <summary>The in-game overlay "UI-Game" loaded as the game scene loads it, with its HUD widgets' controllers.</summary>
        private static GameUIScene GameUI()
        {
            Controller<HintWidgetController, HintWidget>();
            Controller<MentorWidgetController, MentorWidget>();
            Controller<MentorFBWidgetController, MentorFBWidget>();
            Controller<MinigameTaskWidgetController, MinigameTaskWidget>();
            Controller<CounterWidgetController, CounterWidget>();
            Controller<VideoHintWidgetController, VideoHintWidget>();
            Controller<CountdownWidgetController, CountdownWidget>();
            Controller<GamePointsWidgetController, GamePointsWidget>();
            Controller<GameResultWidgetController, GameResultWidget>();
            Controller<GameMessageWidgetController, GameMessageWidget>();
            Controller<ActionProgressWidgetController, ActionProgressWidget>();
            Controller<MiniGameLevelWidgetController, MiniGameLevelWidget>();
            Controller<CompleteButtonWidgetController, CompleteButtonWidget>();
            // Loaded as the navigation service loads it, with the HUD as its prefab holds it: a button in the right grid.
            var ui = Prefab.Make<GameUIScene>(s => Child<UISprite>(Prefab.Get<UIGrid>(s.gameHUD, "_gridRight").gameObject));
            Prefab.Get<List<ApplicationScene>>(NavigationService.Instance, "_loadedScenes").Add(ui);
            CoroutinesManager.Async(ui.OnStart());
            foreach (var button in new[] { "_mentorButton", "_videoHintButton" })
                Child<BoxCollider>(Prefab.Get<GameObject>(ui.gameHUD, button));
            return ui;
        }

        private static T Child<T>(GameObject parent, string name = "child") where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go.AddComponent<T>();
        }

        private static LessonBehaviour Lesson(LessonContainer script)
        {
            var lesson = new GameObject("lesson").AddComponent<LessonBehaviour>();
            Frames(1);
            lesson.SetSerialized(script);
            return lesson;
        }

        /// <summary>A lesson whose scenario plays the minigames one after the other.</summary>
        private static LessonBehaviour Play(params Minigame[] minigames)
        {
            var lesson = Lesson(new LessonContainer { scenario = new Group { type = Group.Type.Sequence, tasks = minigames.ToList<ITask>() } });
            lesson.StartScenario();
            return lesson;
        }

        private static QuizWidget QuizWidget()
        {
            return Controller<QuizWidgetController, QuizWidget>(w =>
            {
                Prefab.Get<UIButton>(w, "_confirmButton").gameObject.AddComponent<BoxCollider>();
                Prefab.Set(w, "_indicatorPref", Prefab.Make<QuizWidgetAnswerIndicator>().gameObject);
                Prefab.Set(w, "answers", Enumerable.Range(0, 4).Select(i => Prefab.Make<QuizWidgetAnswer>()).ToArray());
            });
        }

        [Fact]
        public void LessonOneAsksItsQuizFromTheQuizResourceAndScoresTheRightAnswersAsTheTimerRunsOut()
        {
            var script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ls-1.json")).DeserializeDynamicFromString<LessonContainer>();
            ResourceManager.Instance.RegisterResource(Resource.CreateResource("quiz-1", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "quiz-1.json"))));
            var ui = GameUI();
            var template = QuizWidget();
            var finished = new List<string>();
            var lesson = Lesson(script);
            lesson.OnScenarioFinished += (s, e) => finished.Add("finished");
            Assert.Equal(10, lesson.MaxScore);

            lesson.StartScenario();
            Frames(2);
            var widget = UnityEngine.Object.FindObjectsOfType<QuizWidget>().Single(w => w != template);
            var answers = Prefab.Get<QuizWidgetAnswer[]>(widget, "answers");
            var question = Prefab.Get<UILabel>(widget, "_questionLabel");
            var shown = new List<string> { question.text + ": " + Prefab.Get<UILabel>(answers[0], "_label").text };
            UICamera.Notify(answers.Single(a => a.IsRight).gameObject, "OnPress", false);
            widget.ConfirmButtonClick();
            Frames(11);
            shown.Add(question.text + ": " + Prefab.Get<UILabel>(answers[0], "_label").text);
            Frames(290);
            Assert.NotNull(lesson.Focus);
            Frames(25);

            Assert.Contains("quiz-1-q2: quiz-1-q2-a1", shown);
            Assert.Equal(new[] { "finished" }, finished);
            Assert.Equal(5, lesson.CurrentScore);
            Assert.False(widget.gameObject.activeSelf);
        }
    }
}
