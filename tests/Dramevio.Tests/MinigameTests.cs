/*
 * Drives the game's minigames end to end inside the test world. The constructor builds one factory
 * per overlay widget and loads the overlay scene additively. Static helpers build scene objects
 * with properties, register them under ids and wrap those ids in serialized variables. Each test
 * hands a minigame to a lesson, sends simulated touches through EasyTouch at screen points
 * projected by the main camera, steps frames and presses the complete button. Scores are then read
 * from the lesson's CurrentScore. Touch and completion helpers need the camera and overlay built
 * here, so they are instance methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppNavigationService;
using Dramevio.Common.Resources;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using Dramevio.LessonScenario;
using Dramevio.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Dramevio.Tests
{
    /// <summary>
    /// The 3D and gesture minigames, each run by a lesson over scene objects made here, with the game's
    /// overlay loaded and a main camera looking down on the floor (y = 0) from 5 units up.
    /// </summary>
    public class MinigameTests : World
    {
        /// <summary>
        /// Every touch position goes through this camera's WorldToScreenPoint, so moving the camera
        /// moves where taps and drags land.
        /// </summary>
        private readonly Camera _camera;
        /// <summary>
        /// The overlay scene, fetched back from the navigation service after the load; tests press
        /// and check its complete button, mentor widget and HUD.
        /// </summary>
        private readonly GameUIScene _ui;

        public MinigameTests()
        {
            _camera = MainCamera(5);
            // The UI manager is made before the overlay loads, with a Camera component added to
            // its _uiCamera child.
            Prefab.Make<HKGameUIManager>(m => Prefab.Get<UICamera>(m, "_uiCamera").gameObject.AddComponent<Camera>());
            // One factory for each widget type; the Factory helper gives each of them a template
            // widget.
            Factory<HintWidgetController, HintWidget>();
            Factory<MentorWidgetController, MentorWidget>();
            Factory<MentorFBWidgetController, MentorFBWidget>();
            Factory<MinigameTaskWidgetController, MinigameTaskWidget>();
            Factory<CounterWidgetController, CounterWidget>();
            Factory<VideoHintWidgetController, VideoHintWidget>();
            Factory<CountdownWidgetController, CountdownWidget>();
            Factory<GamePointsWidgetController, GamePointsWidget>();
            Factory<GameResultWidgetController, GameResultWidget>();
            Factory<GameMessageWidgetController, GameMessageWidget>();
            Factory<ActionProgressWidgetController, ActionProgressWidget>();
            Factory<MiniGameLevelWidgetController, MiniGameLevelWidget>();
            Factory<CompleteButtonWidgetController, CompleteButtonWidget>();
            Factory<FillWidgetController, FillWidget>();
            Factory<CheckCrossWidgetController, CheckCrossWidget>();
            Factory<DragDirectionWidgetController, DragDirectionWidget>();
            // Registers the overlay's scene name against its type, so the additive load below can
            // build it by type.
            SceneManager.RegisterScene(GameUIScene.UnitySceneName, typeof(GameUIScene));
            // The overlay of an earlier test, whose objects are gone, is still listed as loaded.
            SceneManager.UnloadSceneAsync(GameUIScene.UnitySceneName);
            // Moves the HUD's mentor button under its right grid as the overlay loads. The handler
            // is attached just before the load and removed right after it, so later scene loads
            // are left alone.
            Action<Scene, LoadSceneMode> placeButtons = (scene, mode) =>
            {
                // The HUD's buttons stand in its right grid, as the scene holds them.
                var hud = scene.GetRootGameObjects()[0].GetComponent<GameUIScene>().gameHUD;
                Prefab.Get<GameObject>(hud, "_mentorButton").transform.parent = Prefab.Get<UIGrid>(hud, "_gridRight").transform;
            };
            SceneManager.sceneLoaded += placeButtons;
            CoroutinesManager.Async(NavigationService.Instance.LoadSceneAdditiveAsync<GameUIScene>());
            // The additive load runs as a coroutine, and two frames let it finish and raise
            // sceneLoaded before the handler is removed and the scene is looked up.
            Frames(2);
            SceneManager.sceneLoaded -= placeButtons;
            _ui = NavigationService.Instance.GetLoadedScene<GameUIScene>();
        }

        /// <summary>
        /// Makes the widget as a template object, then a factory controller whose private
        /// _widgetPref field is set to that template.
        /// </summary>
        private static void Factory<TController, TWidget>() where TController : WidgetFactoryComp where TWidget : Widget
        {
            var template = Prefab.Make<TWidget>().gameObject;
            Prefab.Make<TController>(c => Prefab.Set(c, "_widgetPref", template));
        }

        /// <summary>
        /// A scene object of the lesson as its prefab leaves it: a behaviour holding the given properties, a box
        /// collider (the one its drag and surface properties use) unless the size is zero, registered under its
        /// id so that the variables find it.
        /// </summary>
        private static GameObjectBehaviour Thing(string id, Vector3 position, Vector3 size, params Type[] properties)
        {
            BoxCollider box;
            var behaviour = SceneObject(id, position, size, out box);
            var go = behaviour.gameObject;
            // Properties are added and kept in the order given. The cast throws if a given type is
            // not an ObjectProperty.
            behaviour.properties = properties.Select(t => (ObjectProperty)go.AddComponent(t)).ToList();
            foreach (var property in behaviour.properties)
            {
                // Each property gets the collider or renderer list it would hold from its prefab;
                // a property of any other type is left as it was added.
                if (property is DragProperty) ((DragProperty)property).dragCollider = box;
                if (property is SurfaceProperty) ((SurfaceProperty)property).colliders.Add(box);
                // The highlight gets a new Renderer on the same object, set through its private
                // _renderers field.
                if (property is HighlightProperty) Prefab.Set(property, "_renderers", new List<Renderer> { go.AddComponent<Renderer>() });
            }
            go.SetActive(true);
            // For example, Var<SurfaceVar>("cup") reaches the object made by Thing("cup", ...)
            // through this registration.
            ResourceManager.Instance.RegisterResource(Resource.CreateResource(id, go));
            return behaviour;
        }

        /// <summary>A named point of a new scene object, as a lesson names it.</summary>
        private static GameObjectPointVar Point(string id, Vector3 position, Quaternion rotation = default(Quaternion))
        {
            var point = new GameObject(id + "-point").transform;
            point.position = position;
            // A default Quaternion is all zeros rather than identity, so an omitted rotation
            // becomes identity; a caller cannot ask for the zero quaternion itself.
            point.rotation = rotation == default(Quaternion) ? Quaternion.identity : rotation;
            // One zone keyed "zone" with one point keyed "point", whose transform is the new
            // point, held by a PlaceProperty on a colliderless object with the same id.
            var zone = new PlaceProperty.NavZone { zoneKey = "zone", points = { new PlaceProperty.NavPoint { pointKey = "point", pointTransform = point } } };
            Thing(id, Vector3.zero, Vector3.zero, typeof(PlaceProperty)).GetProperty<PlaceProperty>().zones.Add(zone);
            // The path is id/zone/point; for example, Point("view", ...) gives "view/zone/point",
            // naming the object, zone key and point key set just above.
            return Var<GameObjectPointVar>(id + "/zone/point");
        }

        private static T Var<T>(string serialized) where T : DataVar, new()
        {
            // The serialized text is an id under which a Thing was registered, or a path below
            // such an id, as Point builds.
            var variable = new T();
            variable.SetSerialized(serialized);
            return variable;
        }

        private static LessonBehaviour Lesson(Minigame minigame, MinigameMode mode = MinigameMode.Training)
        {
            var lesson = new GameObject("lesson").AddComponent<LessonBehaviour>();
            // One frame passes between adding the component and giving it a scenario, so the
            // behaviour has started before its scenario is set.
            Frames(1);
            // Training is the default mode; the wipe test passes Practice to compare the two.
            lesson.SetSerialized(new LessonContainer { scenario = minigame, minigameMode = mode });
            lesson.StartScenario();
            return lesson;
        }

        private Vector2 Screen(Vector3 world)
        {
            // The implicit conversion drops the depth that WorldToScreenPoint returns, keeping
            // only the x and y the touches use.
            return _camera.WorldToScreenPoint(world);
        }

        private void Tap(Vector3 world)
        {
            // Down and up at one point, with no frame stepped in between.
            EasyTouch.FingerDown(Screen(world));
            EasyTouch.FingerUp(Screen(world));
        }

        /// <summary>
        /// Touches the object at from, moves past the stationary tolerance while still on it (the drag starts),
        /// then through the given points, a frame after each, and lifts the finger at the last.
        /// </summary>
        private void Drag(Vector3 from, params Vector3[] through)
        {
            EasyTouch.FingerDown(Screen(from));
            // A move of 0.3 world units sideways stays inside the tests' 0.8-wide objects: the
            // touch is still within their 0.4 half-width.
            EasyTouch.FingerMove(Screen(from + new Vector3(0.3f, 0, 0)));
            foreach (var point in through)
            {
                EasyTouch.FingerMove(Screen(point));
                // Stepping a frame after each move lets the minigame update between positions, and
                // the speed-based curtain score depends on that.
                Frames(1);
            }
            // through must hold at least one point, because Last() throws on an empty array.
            EasyTouch.FingerUp(Screen(through.Last()));
        }

        private static Vector3 Position(string id)
        {
            // Resolves the object by id through a scene variable on every call, so it reads the
            // current position after earlier drags.
            return new GameObjectSceneVar { ObjectID = id }.GOBehaviour.transform.position;
        }

        private static Vector3[] Line(Vector3 from, Vector3 to, int steps)
        {
            // The points lie strictly after from and end exactly at to; for example, steps = 2
            // from (0,0,0) to (0,0,1) gives (0,0,0.5) and (0,0,1).
            return Enumerable.Range(1, steps).Select(i => Vector3.Lerp(from, to, (float)i / steps)).ToArray();
        }

        private void Complete(int frames = 1)
        {
            // Fails the test unless the complete button is showing, so every caller also checks
            // that the minigame offered completion.
            Assert.True(_ui.completeButtonWidget.gameObject.activeSelf);
            _ui.completeButtonWidget.BtnClick();
            // Callers can step more frames after the click; pour and place wait 21.
            Frames(frames);
        }

        private static TapMinigame.TappableObject Tappable(string id, float x, bool correct)
        {
            // A flat 0.8 by 0.8 tile at x on the floor, with a surface for tap hits and a
            // highlight.
            Thing(id, new Vector3(x, 0, 0), new Vector3(0.8f, 0.2f, 0.8f), typeof(SurfaceProperty), typeof(HighlightProperty));
            return new TapMinigame.TappableObject
            {
                SurfaceKey = Var<SurfaceVar>(id),
                HighlightKey = Var<HighlightVar>(id),
                IsCorrect = correct,
                Button = new TapMinigame.TappableObject.ActionButton { ActionButtonSprite = new Texture2DResourceVar(""), StateCallbacks = new List<TapMinigame.TappableObject.AffectedObject>() }
            };
        }

        [Theory]
        [InlineData("cup plate", 10)]
        [InlineData("spoon cup plate", 5)]
        public void TapScoresTheRightShareOfTheTappedObjectsOnceTheRightOnesAreCounted(string taps, int score)
        {
            Prefab.Make<PlayerController>();
            var view = new TapMinigame.View { NavigationPoint = Point("view", new Vector3(0, 2, -3)) };
            // Two right objects and one wrong one, spaced 2 units apart along x.
            view.TappableObjects.AddRange(new[] { Tappable("cup", -2, true), Tappable("plate", 0, true), Tappable("spoon", 2, false) });
            var tap = new TapMinigame { maxScore = 10, Views = { view } };
            var lesson = Lesson(tap);
            // Taps begin only after 11 frames have run.
            Frames(11);

            // "cup plate" taps only the right objects and expects the full 10; tapping the spoon
            // first as well expects 5.
            foreach (var id in taps.Split(' '))
                Tap(Position(id));
            // The minigame must have stopped 21 frames after the last tap.
            Frames(21);

            Assert.False(tap.IsRunning);
            Assert.Equal(score, lesson.CurrentScore);
        }
    
        [Theory]
        [InlineData("ba ab", 5)]
        [InlineData("ba bb", 0)]
        public void TapSequenceScoresTheAttemptsLeftWhenTheSymbolsComeInOrder(string attempts, int score)
        {
            // The board's text shows the failed sequence, which the loop checks after a wrong
            // attempt.
            Thing("board", new Vector3(0, 0, 3), Vector3.zero, typeof(TextProperty));
            var targets = new List<TapSequenceMinigame.TapSurfaceData>();
            foreach (var symbol in new[] { "a", "b" })
            {
                Thing(symbol, new Vector3(symbol == "a" ? -1 : 1, 0, 0), Vector3.one, typeof(SurfaceProperty));
                targets.Add(new TapSequenceMinigame.TapSurfaceData { tapSurface = Var<SurfaceVar>(symbol), symbol = symbol });
            }
            var game = new TapSequenceMinigame
            {
                maxScore = 10, targetSequence = "ab", attempts = 2, wrongSequenceMentorFeedbackKey = "try-again",
                hiddenSymbols = new List<string>(), textProperty = Var<TextVar>("board"), targets = targets
            };
            var lesson = Lesson(game);

            foreach (var attempt in attempts.Split(' '))
            {
                // After the wrong first attempt "ba", the mentor's retry message is up; clicking
                // it dismisses it, and one frame lets the game take taps again.
                if (_ui.IsMentorWidgetShowed)
                {
                    Assert.Equal("try-again", _ui.mentorWidget.Text);
                    Assert.Equal("ba", game.textProperty.TextProperty.Text);
                    _ui.mentorWidget.MentorWidgetClick();
                    Frames(1);
                }
                // Each character taps the surface registered under that symbol, at x = -1 for a
                // and x = 1 for b.
                foreach (var symbol in attempt) Tap(Position(symbol.ToString()));
            }
            Frames(1);

            Assert.False(game.IsRunning);
            // With 2 attempts and a max of 10, "ba ab" succeeds with one attempt left, giving 10 ×
            // 1 / 2 = 5; "ba bb" uses up both and scores 0.
            Assert.Equal(score, lesson.CurrentScore);
            // The board's text component is turned off once the game ends.
            Assert.False(game.textProperty.TextProperty.enabled);
        }

        [Fact]
        public void PullCountsAnObjectOnlyOnceItReachesTheEndOfItsSpline()
        {
            var rail = Thing("rail", Vector3.zero, Vector3.zero, typeof(SplineSurfaceProperty)).GetProperty<SplineSurfaceProperty>();
            // Two spline points at x = 0 and x = 2, at the drawer's height, mark the drawer's
            // travel.
            foreach (var x in new[] { 0f, 2f })
                rail.points.Add(new GameObject("rail-point") { transform = { position = new Vector3(x, 0.25f, 0) } }.transform);
            Thing("drawer", new Vector3(0, 0.25f, 0), new Vector3(0.8f, 0.5f, 0.8f), typeof(DragProperty), typeof(SubstateProperty));
            var drawer = new PullMinigame.PullData();
            // The pull data already holds its variables, so they are set in place from ids.
            drawer._draggable.SetSerialized("drawer");
            drawer._spline.SetSerialized("rail");
            drawer._substates.Add(new PullMinigame.PullData.SubstateData());
            drawer._substates[0]._substate.SetSerialized("drawer");
            var pull = new PullMinigame { maxScore = 10, pullObjects = new List<PullMinigame.PullData> { drawer } };
            var lesson = Lesson(pull);

            // The first drag stops half way along the spline, at x = 1.
            Drag(Position("drawer"), new Vector3(1, 0.25f, 0));
            // Progress runs over squared segment lengths: half way along the one segment reads 0.75.
            Assert.Equal(0.75f, pull.Progress, 3);
            // Half way does not yet offer completion.
            Assert.False(_ui.completeButtonWidget.gameObject.activeSelf);
            // The second drag aims past the spline's end, at x = 3; the check below expects the
            // drawer held at x = 2.
            Drag(Position("drawer"), new Vector3(3, 0.25f, 0));
            Complete();

            Assert.Equal(new Vector3(2, 0.25f, 0), Position("drawer"));
            // Pulled fully means a relative value of 1 on the drawer's substate.
            Assert.Equal(1f, drawer.Substates[0].SubstateProperty.RelativeValue);
            Assert.Equal(10, lesson.CurrentScore);
        }

        [Theory]
        [InlineData(25, 10)]
        [InlineData(1, 1)]
        public void CurtainsScoreTheIdealSpeedOverTheAverageOpeningSpeedOfTheRod(int stepsPerUnit, int score)
        {
            var curtains = new CurtainsMinigame { maxScore = 10 };
            foreach (var side in new[] { "left", "right" })
            {
                // Each curtain hangs one unit wide along z, facing up to the camera: the left one from 0 to 1.
                var curtain = Thing(side, new Vector3(0, 0, side == "left" ? 0.5f : -0.5f), new Vector3(1, 1, 0.1f), typeof(SurfaceProperty), typeof(SubstateProperty));
                // Turning -90 about x lays the box's 1-unit y side along z and its 0.1 thickness
                // along y.
                curtain.transform.rotation = Quaternion.Euler(-90, 0, 0);
            }
            curtains._leftCurtainSurfaceVar.SetSerialized("left");
            curtains._leftCurtainSubstateVar.SetSerialized("left");
            curtains._rightCurtainSurfaceVar.SetSerialized("right");
            curtains._rightCurtainSubstateVar.SetSerialized("right");
            // The rod lies across both curtains: 2 long along x, centred at z = 0.
            Thing("rod", new Vector3(0, 0.5f, 0), new Vector3(2, 0.2f, 0.2f), typeof(DragProperty));
            curtains._rodVar.SetSerialized("rod");
            var lesson = Lesson(curtains);

            // The rod opens the left curtain as it goes to +z, up to 0.8 (the last fifth is blocked), then the right one.
            Drag(Vector3.zero, Line(new Vector3(0.3f, 0, 0), new Vector3(0.3f, 0, 1), stepsPerUnit).Concat(Line(new Vector3(0.3f, 0, 1), new Vector3(0.3f, 0, -1), 2 * stepsPerUnit)).ToArray());
            Complete();

            // Only the right curtain is checked as fully open, at relative value 1, after the
            // sweep back to z = -1.
            Assert.Equal(1f, ((SubstateProperty)curtains._rightCurtainSubstateVar.Property).RelativeValue);
            Assert.Equal(score, lesson.CurrentScore);
        }
    
        private static FillProperty Glass()
        {
            // The FillProperty's private fields are filled here as its prefab would fill them:
            // liquid shape and renderer, spill transform and renderer.
            var glass = Thing("glass", new Vector3(0, 0.5f, -2), new Vector3(0.5f, 1, 0.5f), typeof(FillProperty)).GetProperty<FillProperty>();
            Prefab.Set(glass, "_liquid", new GameObject("liquid").AddComponent<LiquidShape>());
            Prefab.Set(glass, "_liquidRenderer", new GameObject("liquid-renderer").AddComponent<Renderer>());
            Prefab.Set(glass, "_spill", new GameObject("spill").transform);
            Prefab.Set(glass, "_spillRenderer", new GameObject("spill-renderer").AddComponent<Renderer>());
            return glass;
        }

        [Fact]
        public void TheSpillScalesFromItsMinToItsMaxAndStaysThereOutOfRange()
        {
            var glass = Glass();
            // Found by the name "spill", so the lookup depends on no other object having that
            // name.
            var spill = GameObject.Find("spill").transform;
            glass.Init(1f, 0.2f);

            glass.CurrentSpill = 0.5f;
            // Half way between min and max: 0.2 + 0.5 × (1 − 0.2) = 0.6.
            Assert.Equal(0.6f, spill.localScale.x, 3);
            glass.CurrentSpill = 1.5f;
            // A spill above 1 holds at the max of 1, and one below 0 holds at the min of 0.2.
            Assert.Equal(1f, spill.localScale.x, 3);
            glass.CurrentSpill = -0.5f;
            Assert.Equal(0.2f, spill.localScale.x, 3);
        }

        [Theory]
        [InlineData(17, 10)]
        [InlineData(15, 7)]
        [InlineData(25, 0)]
        public void PourScoresTheFillNearTheRightValueAndNothingForASpill(int tiltedFrames, int score)
        {
            var glass = Glass();
            Thing("bottle", new Vector3(0, 0.5f, 0), new Vector3(0.8f, 1, 0.8f), typeof(DragProperty), typeof(PourProperty));
            var pour = new PourMinigame
            {
                maxScore = 10, Glass = Var<GameObjectSceneVar>("glass"), Bottle = Var<GameObjectSceneVar>("bottle"), PourState = "pour",
                RightValue = 0.9f, MaxValue = 10, LiquidSpeed = 0.5f, MaxSpillScale = 1, MinSpillScale = 0.2f,
                PourWidgetPosition = Point("gauge", new Vector3(1, 1, -2))
            };
            var lesson = Lesson(pour);

            // Dragging up by 0.3 of the screen's height tilts the bottle fully; held there it pours 0.05 a frame.
            Drag(Position("bottle"), Enumerable.Repeat(Position("bottle") + new Vector3(0.3f, 0, 2), tiltedFrames).ToArray());
            // Let go, the bottle tilts back by 0.01 a frame, pouring on the way (0.025 in all at 1000 frames a second).
            Frames(110, 0.001f);
            Complete(21);

            Assert.Equal(score, lesson.CurrentScore);
            // A spill happens exactly in the case that scores 0.
            Assert.Equal(score == 0, glass.CurrentSpill > 0f);
        }

        [Theory]
        [InlineData("cup", 10)]
        [InlineData("cup knife", 5)]
        [InlineData("knife cup", 0)]
        public void PlaceGivesAShareForEachItemRightlyPlacedInItsOrderOrRightlyLeftHome(string placed, int score)
        {
            // The 10 by 10 table is the drag boundary; the place-object-target object has no
            // collider and sits 5 units below the floor.
            Thing("table", Vector3.zero, new Vector3(10, 0.1f, 10), typeof(SurfaceProperty));
            Thing("place-object-target", new Vector3(0, -5, 0), Vector3.zero);
            Thing("cup", new Vector3(-2, 0.25f, -2), new Vector3(0.8f, 0.4f, 0.8f), typeof(DragProperty));
            Thing("knife", new Vector3(2, 0.25f, -2), new Vector3(0.8f, 0.4f, 0.8f), typeof(DragProperty));
            var tray = new PlaceMinigame.PlacePoint { PointPosition = Point("tray", new Vector3(0, 0.05f, 2)) };
            // The cup is the tray's only right combination; the knife is listed as wrong and is
            // right only if left where it started.
            tray.RightCombination.Add(new PlaceMinigame.PlacePoint.RightItemsCombination { RightItems = { Var<GameObjectSceneVar>("cup") } });
            var place = new PlaceMinigame
            {
                maxScore = 10, WrongItems = new List<GameObjectSceneVar> { Var<GameObjectSceneVar>("knife") },
                Points = new List<PlaceMinigame.PlacePoint> { tray }, DragBoundries = new List<SurfaceVar> { Var<SurfaceVar>("table") }
            };
            var lesson = Lesson(place);

            var items = placed.Split(' ');
            for (int i = 0; i < items.Length; i++)
                Drag(Position(items[i]), new Vector3(0.6f * i, 0.05f, 2));
            Complete(21);

            Assert.Equal(new Vector3(0, 0.05f, 2), Position(items[0]));
            // "cup" gets both shares (10); "cup knife" loses the knife's share (5); "knife cup"
            // puts the wrong item on the tray and leaves the cup beside it, so neither share
            // counts (0).
            Assert.Equal(score, lesson.CurrentScore);
        }

        /// <summary>A patch of dirt lying on the floor, on the layer the spraying and wiping rays look for.</summary>
        private static void Dirt()
        {
            var patch = new GameObject("patch");
            patch.SetActive(false);
            // A 1 by 1 patch centred at x = 1, z = 1, with its 0.02 thickness spanning y 0.05 to
            // 0.07, just on the floor's top at 0.05.
            patch.transform.position = new Vector3(1, 0.06f, 1);
            patch.layer = LayerMask.NameToLayer("WipeLayer");
            var box = patch.AddComponent<BoxCollider>();
            box.size = new Vector3(1, 0.02f, 1);
            var dirt = patch.AddComponent<DirtyController>();
            dirt.dirtyCollider = box;
            patch.SetActive(true);
            // The wipe property registered as "dirt" lists the controller, so the WipeableVar
            // "dirt" reaches the patch.
            Thing("dirt", Vector3.zero, Vector3.zero, typeof(WipeProperty)).GetProperty<WipeProperty>().dirtyControllers.Add(dirt);
            Thing("floor", Vector3.zero, new Vector3(6, 0.1f, 6), typeof(SurfaceProperty));
            Thing("tool", new Vector3(-2, 0.5f, -2), new Vector3(0.8f, 1, 0.8f), typeof(DragProperty));
        }

        private static Vector3 Over(float x)
        {
            // A point on the floor's top (y = 0.05) along the patch's centre line z = 1; x from
            // 0.5 to 1.5 lies over the patch.
            return new Vector3(x, 0.05f, 1);
        }

        [Theory]
        [InlineData(5, 5)]
        [InlineData(15, 10)]
        public void SprayScoresTheShareOfTheDirtItsSpraysCleared(int dragEvents, int score)
        {
            Dirt();
            var spray = new SprayMinigame
            {
                maxScore = 10, spraysCount = 2, toolVar = Var<GameObjectSceneVar>("tool"), toolDist = 0.5f,
                affectedObject = new TapMinigame.TappableObject.AffectedObject { Id = new GameObjectSceneVar() },
                surfaceVars = new List<SurfaceVar> { Var<SurfaceVar>("floor") }, wipeableVars = { Var<WipeableVar>("dirt") }
            };
            var lesson = Lesson(spray);

            // The tool sprays down at once, then once a second of dragging.
            Drag(Position("tool"), Enumerable.Repeat(Over(1), dragEvents).ToArray());
            Complete();

            Assert.Equal(score, lesson.CurrentScore);
        }

        [Theory]
        [InlineData(MinigameMode.Training, 1, 6)]
        [InlineData(MinigameMode.Practice, 2, 10)]
        public void WipeScoresTheShareOfTheDirtWipedOffAndInPracticeOffersCompleteOnlyWhenClean(MinigameMode mode, int strokes, int score)
        {
            Dirt();
            var wipe = new Wipe2Minigame
            {
                maxScore = 10, toolVar = Var<GameObjectSceneVar>("tool"), toolDist = 0.5f,
                surfaceVars = { Var<SurfaceVar>("floor") }, wipeableVars = { Var<WipeableVar>("dirt") }
            };
            var lesson = Lesson(wipe, mode);

            // A wipe takes off twice the squared length of the stroke over the squared size of the patch.
            Drag(Position("tool"), Over(0.6f), Over(1.4f));
            // Training offers Complete after a single stroke; Practice keeps the button hidden
            // while dirt remains.
            Assert.Equal(mode == MinigameMode.Training, _ui.completeButtonWidget.gameObject.activeSelf);
            // Further strokes alternate between x = 0.6 and x = 1.4, each starting from wherever
            // the tool now is.
            for (int i = 1; i < strokes; i++) Drag(Position("tool"), Over(i % 2 == 1 ? 0.6f : 1.4f));
            Complete();

            Assert.Equal(score, lesson.CurrentScore);
        }
    
        [Fact]
        public void ExitConfirmedOnceTheLessonHasFinishedGoesBackWithNoLessonToAbort()
        {
            // The system UI scene holds the app message box that the exit prompt uses.
            SceneManager.RegisterScene("UI-System", typeof(SystemUIScene));
            CoroutinesManager.Async(SystemUIScene.CreateInstance());
            Frames(2);
            var box = SystemUIScene.AppMessageBox;
            // The box's labels as its prefab places them: the cancel label two levels under the cancel button.
            var cancelLabel = new GameObject("label").AddComponent<UILabel>();
            cancelLabel.transform.parent = new GameObject("background").transform;
            // Reparenting the label's parent under the box gives the chain box, background, label.
            cancelLabel.transform.parent.parent = box.transform;
            Prefab.Set(box, "_cnlTextLabel", cancelLabel);
            Prefab.Set(box, "_ttlTextLabel", new GameObject("title").AddComponent<UILabel>());
            Prefab.Set(box, "_okTextLabel", new GameObject("ok").AddComponent<UILabel>());
            // A finished lesson is cleared from the controller, as if none had started.
            CoroutinesManager.Async(GameController.Instance.Initialize(_ui));
            Frames(1);

            // Exit opens the message box; choosing OK with no current lesson closes it and leaves
            // CurrentLesson null.
            _ui.gameHUD.ExitBtnClick();
            Assert.True(box.Active);
            box.OkBtnClick();

            Assert.False(box.Active);
            Assert.Null(GameController.Instance.CurrentLesson);
        }
    }
}
