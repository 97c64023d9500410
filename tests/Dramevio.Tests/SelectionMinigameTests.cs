/*
 * Plays lesson scenarios that hold minigames and checks the scores, scene changes and widget
 * behaviour the player's choices lead to. Each test builds only what its minigame needs. Widget
 * controllers carry a widget prefab, the game overlay comes from GameUI, and scene objects come
 * from Thing with surfaces and nav points added by Surface and Spots. The minigames are then run
 * through Play in sequence, and input goes in through widget handlers, NGUI notifications or
 * EasyTouch taps. Minigames are usually created twice from one factory so that a right and a wrong
 * answer can be scored within one lesson.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppNavigationService;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using Dramevio.Common.Utils;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using Dramevio.Hospitality.Minigames;
using Dramevio.UI;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class SelectionMinigameTests : World
    {
        /// <summary>A widget controller of a scene, with its widget prefab wired as the prefab would be.</summary>
        private static TController Controller<TController, TWidget>(Action<TWidget> wire = null) where TController : WidgetFactoryComp where TWidget : Widget
        {
            // The widget prefab is made and wired first, so that it is complete when the
            // controller stores it as _widgetPref.
            var prefab = Prefab.Make(wire);
            return Prefab.Make<TController>(c => Prefab.Set(c, "_widgetPref", prefab.gameObject));
        }

        /// <summary>The widget the controller shows.</summary>
        private static T Shown<T>(WidgetFactoryComp controller) where T : Widget
        {
            // _widgetInstance is expected to be set once the controller shows its widget; before
            // that it can be null.
            return (T)Prefab.Get<Widget>(controller, "_widgetInstance");
        }

        /// <summary>A part of a prefab: made as Prefab.Make makes it, under its owner.</summary>
        private static T Part<T>(Component owner, Action<T> wire = null) where T : Component
        {
            // The part is built standalone by Make and only then moved under its owner.
            var part = Prefab.Make(wire);
            part.transform.parent = owner.transform;
            return part;
        }

        /// <summary>The in-game overlay "UI-Game" loaded as the game scene loads it, with its HUD widgets' controllers.</summary>
        private static GameUIScene GameUI()
        {
            // One controller for each HUD widget the game overlay uses; the controllers are
            // created before the scene starts.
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
            // Started as the navigation service starts a loaded scene; the HUD holds what the scene gives it, a button in
            // its right grid.
            var ui = Prefab.Make<GameUIScene>(s => Child<UISprite>(Prefab.Get<UIGrid>(s.gameHUD, "_gridRight").gameObject));
            // The scene is added to the navigation service's loaded scenes before OnStart runs, as
            // the service would have it.
            Prefab.Get<List<ApplicationScene>>(NavigationService.Instance, "_loadedScenes").Add(ui);
            CoroutinesManager.Async(ui.OnStart());
            // The mentor and video-hint buttons get colliders only after OnStart.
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
            // The LessonBehaviour is left for one frame before its script is set.
            var lesson = new GameObject("lesson").AddComponent<LessonBehaviour>();
            Frames(1);
            lesson.SetSerialized(script);
            return lesson;
        }

        /// <summary>A lesson whose scenario plays the minigames one after the other.</summary>
        private static LessonBehaviour Play(params Minigame[] minigames)
        {
            // All minigames go into one Sequence group, so each starts only after the one before
            // it finishes, and their scores add up in the lesson.
            var lesson = Lesson(new LessonContainer { scenario = new Group { type = Group.Type.Sequence, tasks = minigames.ToList<ITask>() } });
            lesson.StartScenario();
            return lesson;
        }

        private static void Tap(Component target)
        {
            // Taps go through Camera.main, so tests that tap first set up a main camera.
            var screen = Camera.main.WorldToScreenPoint(target.transform.position);
            EasyTouch.FingerDown(screen);
            EasyTouch.FingerUp(screen);
        }

        /// <summary>
        /// An object of the lesson's scene, or a loaded prefab, registered under its id as the spawn
        /// tasks register it, with a unit box.
        /// </summary>
        private static GameObjectBehaviour Thing(string id, Vector3 position, Action<GameObject> build = null)
        {
            BoxCollider box;
            // SceneObject returns the box collider through the out parameter; only the behaviour
            // is used here.
            var behaviour = SceneObject(id, position, Vector3.one, out box);
            var go = behaviour.gameObject;
            behaviour.objectKey = id;
            // The object is its own asset, so spawning it by id copies this GameObject.
            behaviour.objectAsset = go;
            if (build != null) build(go);
            // Properties are collected after build, so surfaces and zones added by the build
            // callback are part of the list.
            behaviour.properties = go.GetComponents<ObjectProperty>().ToList();
            go.SetActive(true);
            // The object is registered as a resource under its id, so database variables and spawn
            // tasks can find it by that key.
            ResourceManager.Instance.RegisterResource(Resource.CreateResource(id, go));
            return behaviour;
        }

        /// <summary>A tappable surface "top" over the object's box.</summary>
        private static void Surface(GameObject go)
        {
            var surface = go.AddComponent<SurfaceProperty>();
            surface.propertyKey = "top";
            // The surface is tapped through the object's own box collider.
            surface.colliders.Add(go.GetComponent<BoxCollider>());
        }

        /// <summary>Points of the zone "spots", one unit apart along x.</summary>
        private static void Spots(GameObject go, params string[] points)
        {
            var zone = new PlaceProperty.NavZone { zoneKey = "spots" };
            // Each point lies i units along local x: Spots(go, "view", "stand") puts view at x 0
            // and stand at x 1.
            for (int i = 0; i < points.Length; i++)
            {
                var point = new GameObject(points[i]).transform;
                point.parent = go.transform;
                point.localPosition = new Vector3(i, 0, 0);
                zone.points.Add(new PlaceProperty.NavPoint { pointKey = points[i], pointTransform = point });
            }
            go.AddComponent<PlaceProperty>().zones.Add(zone);
        }

        private static GameObjectPointVar Spot(string id, string point)
        {
            var spot = new GameObjectPointVar();
            // The serialized form is object id, zone, point: Spot("bed", "pillow") gives
            // "bed/spots/pillow".
            spot.SetSerialized(id + "/spots/" + point);
            return spot;
        }

        private static LocalizedStringVar Text(string key)
        {
            return new LocalizedStringVar { resourceKey = key };
        }

        private static QuizWidgetController QuizWidget()
        {
            // The quiz prefab gets a collider on its confirm button, an indicator prefab, and four
            // answer parts under it.
            return Controller<QuizWidgetController, QuizWidget>(w =>
            {
                Prefab.Get<UIButton>(w, "_confirmButton").gameObject.AddComponent<BoxCollider>();
                Prefab.Set(w, "_indicatorPref", Prefab.Make<QuizWidgetAnswerIndicator>().gameObject);
                Prefab.Set(w, "answers", Enumerable.Range(0, 4).Select(i => Part<QuizWidgetAnswer>(w)).ToArray());
            });
        }

        [Fact]
        public void LessonOneAsksItsQuizFromTheQuizResourceAndScoresTheRightAnswersAsTheTimerRunsOut()
        {
            // The lesson script and its quiz resource are read from JSON files in the test's
            // output directory, and the quiz is registered under "quiz-1".
            var script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ls-1.json")).DeserializeDynamicFromString<LessonContainer>();
            ResourceManager.Instance.RegisterResource(Resource.CreateResource("quiz-1", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "quiz-1.json"))));
            GameUI();
            var controller = QuizWidget();
            var finished = new List<string>();
            var lesson = Lesson(script);
            lesson.OnScenarioFinished += (s, e) => finished.Add("finished");
            // The maximum score is read from the script before the scenario starts.
            Assert.Equal(10, lesson.MaxScore);

            lesson.StartScenario();
            Frames(2);
            var widget = Shown<QuizWidget>(controller);
            var answers = Prefab.Get<QuizWidgetAnswer[]>(widget, "answers");
            var question = Prefab.Get<UILabel>(widget, "_questionLabel");
            // The question and first answer label are recorded after each step, so the assertion
            // can find the second question once it has been shown.
            var shown = new List<string> { question.text + ": " + Prefab.Get<UILabel>(answers[0], "_label").text };
            // A release press on the right answer selects it, and the confirm click submits it.
            UICamera.Notify(answers.Single(a => a.IsRight).gameObject, "OnPress", false);
            widget.ConfirmButtonClick();
            Frames(12);
            shown.Add(question.text + ": " + Prefab.Get<UILabel>(answers[0], "_label").text);
            // The lesson is still expected to hold a focus just before the last frames run.
            Frames(289);
            Assert.NotNull(lesson.Focus);
            Frames(25);

            Assert.Contains("quiz-1-q2: quiz-1-q2-a1", shown);
            Assert.Equal(new[] { "finished" }, finished);
            // Only the first question is answered, and the test expects 5 of the 10 points.
            Assert.Equal(5, lesson.CurrentScore);
            Assert.False(widget.gameObject.activeSelf);
        }

        private static SequenceQuizMinigame SequenceQuiz()
        {
            // The right order is strip, make, vacuum, and each card's task key and text key equal
            // its name.
            var data = new SequenceQuizData { order = { "strip", "make", "vacuum" } };
            data.items.AddRange(data.order.Select(key => new TaskSequenceItemData { taskKey = key, textKey = key }));
            return new SequenceQuizMinigame { maxScore = 9, data = data, titleVar = Text("order") };
        }

        /// <summary>Drags each card onto its slot, in the given order, and completes.</summary>
        private static void Arrange(SequenceWidget widget, params string[] keys)
        {
            // Slots and cards are the lists the widget fills when it shows the quiz; slot i is the
            // i-th position in the order.
            var slots = Prefab.Get<List<OrderPlaceHolder>>(widget, "_phList");
            for (int i = 0; i < keys.Length; i++)
            {
                var card = Prefab.Get<List<OrderTask>>(widget, "_tList").Single(c => c.tKey == keys[i]).gameObject;
                // The drop target is the hovered object at drag end, so the slot is hovered before
                // the drag starts.
                UICamera.hoveredObject = slots[i].gameObject;
                UICamera.Notify(card, "OnDragStart", null);
                UICamera.Notify(card, "OnDrag", new Vector2(0, 10));
                UICamera.Notify(card, "OnDragEnd", null);
                // The complete button must stay hidden until every card has been placed and appear
                // after the last one.
                Assert.Equal(i == keys.Length - 1, Prefab.Get<GameObject>(widget, "_cmplBtn").activeSelf);
            }
            widget.CompleteClick();
        }

        [Fact]
        public void SequenceQuizScoresAShareForEachCardDroppedInItsOwnSlot()
        {
            var controller = Controller<SequenceWidgetController, SequenceWidget>(w =>
            {
                var scroll = Child<UIScrollView>(w.gameObject, "scroll");
                scroll.gameObject.AddComponent<UIPanel>();
                scroll.horizontalScrollBar = Child<UIProgressBar>(scroll.gameObject, "bar");
                var cards = Prefab.Get<GameObject>(w, "_tGrid");
                cards.transform.parent = scroll.transform;
                cards.AddComponent<UIGrid>();
                Prefab.Get<GameObject>(w, "_phGrid").AddComponent<UIGrid>();
                Prefab.Set(w, "_phPref", Prefab.Make<OrderPlaceHolder>(s => s.gameObject.AddComponent<HKUIDragAndDropSurface>()).gameObject);
                Prefab.Set(w, "_tPref", Prefab.Make<OrderTask>(c =>
                {
                    Prefab.Set(c, "_ddi", c.gameObject.AddComponent<HKUIDragAndDropItem>());
                    c.gameObject.AddComponent<BoxCollider>();
                }).gameObject);
            });
            // Two instances from one factory run in sequence: the first is arranged right and the
            // second reversed.
            var right = SequenceQuiz();
            var wrong = SequenceQuiz();

            var lesson = Play(right, wrong);
            Arrange(Shown<SequenceWidget>(controller), "strip", "make", "vacuum");
            Frames(2);
            // Reversed, vacuum, make, strip leaves only make in its own slot, 1 of 3, so 9 / 3 =
            // 3; the lesson then totals 9 + 3 = 12.
            Arrange(Shown<SequenceWidget>(controller), "vacuum", "make", "strip");
            Frames(2);

            Assert.Equal(new[] { 9, 3 }, new[] { right.Score, wrong.Score });
            Assert.Equal(12, lesson.CurrentScore);
        }

        private static CardsSelectMinigame CardsSelect()
        {
            // Towel and soap are right and mud is wrong, so there are two right cards, each worth
            // 10 / 2 = 5.
            var answers = new[] { "towel", "soap", "mud" }.Select(key => new CardsSelectMinigame.CardsSelectAnswer { TextureKey = new Texture2DResourceVar(key), IsRight = key != "mud" });
            return new CardsSelectMinigame { maxScore = 10, titleVar = Text("pick"), Answers = answers.ToList() };
        }

        [Fact]
        public void CardsSelectAddsAShareForEachRightCardAndEndsWhenAsManyCardsAreTurned()
        {
            foreach (var key in new[] { "towel", "soap", "mud" })
                ResourceManager.Instance.RegisterResource(Resource.CreateResource(key, new Texture2D(4, 4) { name = key }));
            var controller = Controller<CardsSelectWidgetController, CardsSelectWidget>(w => Prefab.Set(w, "_cards",
                Enumerable.Range(0, 3).Select(i => Part<CardsSelectWidgetCard>(w, c => c.gameObject.AddComponent<BoxCollider>())).ToList()));
            var rightAndWrong = CardsSelect();
            var bothRight = CardsSelect();
            // A card is turned by a click sent through UICamera to the card whose sprite name
            // matches the key.
            Action<string> turn = key => UICamera.Notify(Prefab.Get<List<CardsSelectWidgetCard>>(Shown<CardsSelectWidget>(controller), "_cards")
                .Single(c => Prefab.Get<UISpriteExt>(c, "_sprite").spriteName == key).gameObject, "OnClick", null);

            Play(rightAndWrong, bothRight);
            Frames(20);
            turn("towel");
            // First round: towel is right and mud is wrong, so 5.
            turn("mud");
            Frames(25);
            turn("soap");
            // Second round: soap and towel are both right, so the score is the full 10; soap is
            // clicked twice before towel.
            turn("soap");
            turn("towel");
            Frames(22);

            Assert.Equal(new[] { 5, 10 }, new[] { rightAndWrong.Score, bothRight.Score });
            Assert.False(bothRight.IsRunning);
        }

        [Fact]
        public void SingleSelectGivesTheFullScoreForTheRightPinOnlyAndRemovesThePins()
        {
            // A main camera is set up before the pins are made.
            MainCamera(10);
            Thing("bed", Vector3.zero, go => Spots(go, "pillow", "sheet"));
            // The pin prefab goes into Pin3D, and Pin3D is listed in the game UI manager's
            // widgets.
            var pins = Prefab.Make<Pin3D>(p => Prefab.Set(p, "_pinPref", Prefab.Make<Pin3DWidget>().gameObject));
            Prefab.Make<HKGameUIManager>(m => Prefab.Set(m, "_widgets", new List<Component> { pins }));
            Func<SingleSelectMinigame> select = () => new SingleSelectMinigame
            {
                maxScore = 3,
                targets = new List<SingleSelectMinigame.PinParams>
                {
                    new SingleSelectMinigame.PinParams { place = Spot("bed", "pillow"), IsRight = true },
                    new SingleSelectMinigame.PinParams { place = Spot("bed", "sheet") }
                }
            };
            // Each run places two pins on the bed: pillow is right and sheet is wrong.
            var right = select();
            var wrong = select();

            Play(right, wrong);
            // Clicking the right pin gives the full 3, and clicking the wrong pin gives 0.
            right.targets[0].CurrentPinWidget.view_OnClick();
            Frames(2);
            wrong.targets[1].CurrentPinWidget.view_OnClick();
            Frames(1);

            Assert.Equal(new[] { 3, 0 }, new[] { right.Score, wrong.Score });
            // Every pin widget must be gone after both runs, including the pins not clicked.
            Assert.All(right.targets.Concat(wrong.targets), target => Assert.True(target.CurrentPinWidget == null));
        }

        private static InspectItemsWidgetController InspectWidget()
        {
            return Controller<InspectItemsWidgetController, InspectItemsWidget>(w =>
            {
                // The inspect widget's camera gets a grid child, and its canvas gets the
                // InspectWidgetCanvas component.
                Child<UIGrid>(Prefab.Get<Camera>(w, "_cam").gameObject);
                Prefab.Get<GameObject>(w, "_canvas").AddComponent<InspectWidgetCanvas>();
            });
        }

        /// <summary>Slides to the item with the key and selects it.</summary>
        private static void Choose(InspectItemsWidget widget, string key)
        {
            // GetNumberOfGameObject gives the item's index, and Next is pressed that many times
            // from the first item: index 2 means two presses.
            for (int n = widget.GetNumberOfGameObject(key); n > 0; n--) widget.NextBtnClick();
            widget.SelectBtnClick();
        }

        [Fact]
        public void InspectScoresTheItemListedFirstAndRemovesItsCopies()
        {
            var controller = InspectWidget();
            var keys = new[] { "towel-clean", "towel-stained", "towel-torn" };
            // The three items are registered as resources, so each run creates its own copies of
            // them.
            foreach (var key in keys) Thing(key, new Vector3(0, -20, 0));
            Func<InspectObjectMinigame> inspect = () => new InspectObjectMinigame
            {
                maxScore = 4,
                items = keys.Select(key => new GameObjectDatabaseVar { resourceKey = key }).ToList(),
                titleVar = Text("inspect"),
                titleBodyVar = Text("inspect-body")
            };
            var right = inspect();
            var wrong = inspect();

            Play(right, wrong);
            Choose(Shown<InspectItemsWidget>(controller), "towel-clean");
            Frames(8);
            Choose(Shown<InspectItemsWidget>(controller), "towel-torn");
            Frames(8);

            Assert.Equal(new[] { 4, 0 }, new[] { right.Score, wrong.Score });
            // Only the three registered originals may remain; every copy shown during the runs
            // must be removed.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<GameObjectBehaviour>().Length);
        }

        [Fact]
        public void InspectTwoScoresTheCorrectItemWritesTheChoiceAndKeepsOnlyItInTheScene()
        {
            var controller = InspectWidget();
            // The towels stand one unit apart along x, at 0, 1 and 2.
            var towels = new[] { "towel-1", "towel-2", "towel-3" }.Select((id, i) => Thing(id, new Vector3(i, 0, 0))).ToArray();
            Func<InspectObject2Minigame> inspect = () => new InspectObject2Minigame
            {
                maxScore = 4,
                correctItem = new GameObjectSceneVar { ObjectID = "towel-2" },
                items = towels.Select(t => new InspectObject2Minigame.InspectItem { item = new GameObjectSceneVar { ObjectID = t.name }, info = Text(t.name) }).ToList(),
                titleVar = Text("inspect"),
                titleBodyVar = Text("inspect-body"),
                result = { variable = "towel" }
            };
            var right = inspect();
            var wrong = inspect();

            var lesson = Play(right, wrong);
            Choose(Shown<InspectItemsWidget>(controller), "towel-2");
            Frames(8);
            // The second run picks towel-3, so the variable ends as towel-3, and only that towel
            // stays active in the scene.
            Choose(Shown<InspectItemsWidget>(controller), "towel-3");
            Frames(8);

            Assert.Equal(new[] { 4, 0 }, new[] { right.Score, wrong.Score });
            Assert.Equal("towel-3", ((GameObjectSceneVar)lesson.variables["towel"]).ObjectID);
            Assert.Equal(new[] { false, false, true }, towels.Select(t => t.gameObject.activeSelf));
        }

        [Fact]
        public void InspectSetReplacesEachTappedObjectByTheChosenVariantAndScoresTheRightShare()
        {
            MainCamera(10);
            var ui = GameUI();
            var controller = InspectWidget();
            // Both sheet variants are resources with a "top" surface, so they can stand in for a
            // bed's object.
            foreach (var key in new[] { "sheet-white", "sheet-torn" }) Thing(key, new Vector3(0, -20, 0), Surface);
            Thing("fb-place-object-target", new Vector3(0, -30, 0));
            // Each bed has a "top" surface at x -2 and x 2, and the set asks for one sheet variant
            // per bed.
            var beds = new[] { Thing("bed-1", new Vector3(-2, 0, 0), Surface), Thing("bed-2", new Vector3(2, 0, 0), Surface) };
            var minigame = new InspectSetMinigame
            {
                maxScore = 10,
                set = beds.Select(bed => new InspectSetMinigame.InspectSetItemVar
                {
                    titleVar = Text("sheets"),
                    titleBodyVar = Text("sheets-body"),
                    original = new GameObjectSceneVar { ObjectID = bed.name },
                    surfaceKey = "top",
                    ItemsList = new[] { "sheet-white", "sheet-torn" }.Select(key => new InspectSetMinigame.InspectSetItemVar.InspectItem
                    {
                        Key = new GameObjectDatabaseVar { resourceKey = key }, Info = Text(key), IsRight = key == "sheet-white"
                    }).ToList()
                }).ToList()
            };

            var lesson = Play(minigame);
            for (int i = 0; i < 2; i++)
            {
                // Tapping a bed opens the inspect widget for that bed's set item, and the choice
                // is made by the name of the variant the minigame created.
                Tap(beds[i]);
                var variants = minigame.set[i].ItemsList;
                // The first bed gets the right variant and the second the wrong one, so 1 of 2
                // right gives 10 / 2 = 5.
                Choose(Shown<InspectItemsWidget>(controller), variants.Single(v => v.IsRight == (i == 0)).Variant.name);
            }
            // The complete button ends the set after both beds have been handled.
            ui.completeButtonWidget.BtnClick();
            Frames(22);

            Assert.Equal(5, lesson.CurrentScore);
            Assert.False(minigame.IsRunning);
            // Each bed id must now resolve to an object of the chosen variant at the bed's x, -2
            // and 2.
            var placed = new[] { "bed-1", "bed-2" }.Select(id => new GameObjectSceneVar { ObjectID = id }.GOBehaviour).ToArray();
            Assert.Equal(new[] { "sheet-white", "sheet-torn" }, placed.Select(p => p.objectKey));
            Assert.Equal(new[] { -2f, 2f }, placed.Select(p => p.transform.position.x));
        }

        [Fact]
        public void MonologueSpeaksItsClipThroughTheActorAndEndsASecondAfterItWithoutAScore()
        {
            // 200 samples at 100 Hz make a two-second clip.
            var clip = AudioClip.Create("greeting", 200, 1, 100, false);
            ResourceManager.Instance.RegisterResource(Resource.CreateResource("greeting", clip));
            // The actor has a Salsa3D child, and the clip must be handed to it as soon as the
            // monologue starts.
            var salsa = Thing("guest", Vector3.zero, go => Child<CrazyMinnow.SALSA.Salsa3D>(go)).GetComponentInChildren<CrazyMinnow.SALSA.Salsa3D>();
            var monologue = new MonologueMinigame { maxScore = 2, Actor = { ObjectID = "guest" }, audioVar = { resourceKey = "greeting" }, textVar = Text("") };

            Play(monologue);
            Assert.Same(clip, salsa.audioClip);
            Frames(25);
            // The monologue is still running at this point and is expected to end within the next
            // ten frames.
            Assert.True(monologue.IsRunning);
            Frames(10);

            Assert.False(monologue.IsRunning);
            // A monologue scores nothing even though maxScore is 2.
            Assert.Equal(0, monologue.Score);
        }

        private static List<TiledSelectionMinigame.ActionScoringItem> Bands()
        {
            // The score bands are one right answer for 4 and two for 8.
            return new List<TiledSelectionMinigame.ActionScoringItem>
            {
                new TiledSelectionMinigame.ActionScoringItem { from = 1, to = 1, score = 4 },
                new TiledSelectionMinigame.ActionScoringItem { from = 2, to = 2, score = 8 }
            };
        }

        [Fact]
        public void TiledSelectionScoresTheBandOfRightAnswersGivenBeforeTimeRunsOutEachTimeItRuns()
        {
            GameUI();
            // The player controller is made for the minigame to use.
            Prefab.Make<PlayerController>();
            var controller = Controller<RadioSelectionWidgetController, RadioSelectionWidget>(w =>
            {
                // Three buttons, each of whose onClick calls the widget's ButtonClick, plus three
                // indicators.
                Prefab.Set(w, "_buttons", Enumerable.Range(0, 3).Select(i => Part<UISprite>(w, b => b.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(w, "ButtonClick")))).ToArray());
                Prefab.Set(w, "_indicators", Enumerable.Range(0, 3).Select(i => Part<UISprite>(w)).ToArray());
            });
            Thing("path", new Vector3(0, -20, 0), go =>
            {
                Spots(go, "view", "stand");
                // The tile's end is the "stand" point, and the player is placed at stand and looks
                // at view.
                go.AddComponent<TileProperty>().tileEnd = go.transform.Find("stand");
            });
            Thing("cup", new Vector3(0, -30, 0));
            Func<TiledSelectionMinigame> tiles = () => new TiledSelectionMinigame
            {
                maxScore = 8,
                tileVar = { resourceKey = "path" },
                objectVars = new List<GameObjectDatabaseVar> { new GameObjectDatabaseVar { resourceKey = "cup" } },
                indexes = new List<int> { 1 },
                lookPoint = Spot("path", "view"),
                pointVar = Spot("path", "stand"),
                widgetSprites = new List<string> { "glass", "cup", "plate" },
                secondsForGame = 5,
                penaltyTime = 1,
                scoring = Bands()
            };
            var rightAndWrong = tiles();
            var twiceRight = tiles();
            // An answer is a click sent through UICamera to button n of the shown radio widget.
            Action<int> answer = n => UICamera.Notify(Prefab.Get<UISprite[]>(Shown<RadioSelectionWidget>(controller), "_buttons")[n].gameObject, "OnClick", null);

            Play(rightAndWrong, twiceRight);
            answer(1);
            Frames(15);
            // First run: one right and one wrong answer, which matches band 1 and gives 4.
            answer(0);
            Frames(13);
            // The first run is still expected to be running after the wait that follows the wrong
            // answer.
            Assert.True(rightAndWrong.IsRunning);
            Frames(18);
            answer(1);
            answer(1);
            Frames(15);
            // The second run answers button 1 three times and is expected to score 8, the top
            // band's value, and to be finished.
            answer(1);
            Frames(40);

            Assert.Equal(new[] { 4, 8 }, new[] { rightAndWrong.Score, twiceRight.Score });
            Assert.False(twiceRight.IsRunning);
        }

        private static SurfaceVar Top(string id)
        {
            var surface = new SurfaceVar();
            // The serialized form is object id, then surface key: Top("bin") gives "bin/top".
            surface.SetSerialized(id + "/top");
            return surface;
        }

        [Fact]
        public void SortItemsScoresTheBandOfItemsTappedOntoTheirCategoryBeforeTimeRunsOutEachTimeItRuns()
        {
            MainCamera(10);
            GameUI();
            // The counter holds the spawn and throw points.
            Thing("counter", new Vector3(0, 0, -3), go => Spots(go, "spawn", "throw"));
            // The targets stand at 4 * i - 2: linen-cart at -2 and bin at 2, each with a "top"
            // surface and a "hit" point.
            var targets = new[] { "linen-cart", "bin" }.Select((id, i) => Thing(id, new Vector3(4 * i - 2, 0, 0), go => { Surface(go); Spots(go, "hit"); })).ToArray();
            Thing("towel", new Vector3(0, -20, 0));
            Thing("bottle", new Vector3(0, -20, 0));
            Func<SortItems3DMinigame> sort = () => new SortItems3DMinigame
            {
                maxScore = 8,
                itemInstantiatePositin = Spot("counter", "spawn"),
                itemThrowPositin = Spot("counter", "throw"),
                secondsForGame = 5,
                penaltySeconds = 1,
                scoring = Bands().Select(b => new SortItems3DMinigame.ActionScoringItem { from = b.from, to = b.to, score = b.score }).ToList(),
                sort3dData = new Sort3DData
                {
                    categories = new[] { "towel", "bottle" }.Select((item, i) => new Sort3DCategoryData
                    {
                        targetHitPos = Spot(targets[i].name, "hit"),
                        targetSurface = Top(targets[i].name),
                        itemVars = { new GameObjectDatabaseVar { resourceKey = item } }
                    }).ToList()
                }
            };
            var rightAndWrong = sort();
            var twiceRight = sort();
            Action<bool> throwIt = right =>
            {
                Frames(12);
                // The thrown item is found as the one GameObjectBehaviour whose name ends in
                // "(Clone)".
                var item = UnityEngine.Object.FindObjectsOfType<GameObjectBehaviour>().Single(b => b.name.EndsWith("(Clone)"));
                // The right target is index 0 for a towel and 1 for a bottle; a wrong throw flips
                // it, so a towel thrown wrong is tapped onto the bin.
                Tap(targets[(item.objectKey == "towel") == right ? 0 : 1]);
            };

            Play(rightAndWrong, twiceRight);
            throwIt(true);
            // The first run sorts one item right and one wrong, so band 1 gives 4.
            throwIt(false);
            Frames(10);
            Assert.True(rightAndWrong.IsRunning);
            Frames(10);
            throwIt(true);
            // The second run sorts two items right, so band 2 gives 8, and the run must be over.
            throwIt(true);
            Frames(40);

            Assert.Equal(new[] { 4, 8 }, new[] { rightAndWrong.Score, twiceRight.Score });
            Assert.False(twiceRight.IsRunning);
        }
    }
}
