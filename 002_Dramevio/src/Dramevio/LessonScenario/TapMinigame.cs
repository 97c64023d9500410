/*
 * Runs a tap minigame across one or more camera views, each holding tappable scene objects. Init
 * builds a shared atlas from the button textures and hooks the progress event; start enables
 * highlights, adds a look-around widget for paging when there are several views, and selects view
 * 0. Setting CurrentNavPointIndex pans the camera and, once alignment completes, arms taps and
 * highlights only for that view's unfinished objects. Each tap marks its object done, may spawn a
 * button or checkmark widget, applies state callbacks and raises Progress; at full progress the
 * score is set and Stop runs, after a delay if the current view holds wrong objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AppNavigationService;
using Game.Scenario.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using static Dramevio.GameEntity.Properties.DragProperty;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dramevio.LessonScenario
{
    [Name("Tap")]
    [Category("Minigames/Basic")]
    public class TapMinigame : Minigame
    {
        /// <summary>
        /// Used both to create the atlas and to set it up in CreateActionButtonsAtlas.
        /// </summary>
        private const string _ATLAS_NAME = "Dynamic Action Button Atlas";
        public Color HighlightColor = new Color(0.8901961f, 0.38431373f, 0.40784314f, 1f);
        public List<View> Views = new List<View>();
        /// <summary>
        /// Backing field for CurrentNavPointIndex; Tap, RefreshCounter and OnMinigameStop read it
        /// directly to find the active view's widgets and objects.
        /// </summary>
        private int _currentNavPointIndex;
        // Highlight only
        private Color _boostColor = new Color(0.45f, 0.04f, 0.6f);

        private GameUIScene _gameUIScene;
        /// <summary>
        /// One instance serves every view switch; its OnCompleteAction is replaced on each switch
        /// and cleared on stop.
        /// </summary>
        private AlignViewWithPointTask _alignViewWithPointTask;
        private LookAroundWidget _lookAroundWidget;
        /// <summary>
        /// Built in OnMinigameInit and destroyed in OnMinigameStop.
        /// </summary>
        private UIAtlas _actionButtonsAtlas;
        /// <summary>
        /// Seconds CFinishDelay waits before calling Stop.
        /// </summary>
        private const float _FINISH_DELAY = 2;

        /// <summary>
        /// The setter does not wrap or check the index, so callers must pass a value within Views;
        /// the look-around handlers wrap it with Mathf.Repeat.
        /// </summary>
        private int CurrentNavPointIndex
        {
            get { return _currentNavPointIndex; }
            set
            {
                // The first visit to a view runs the mentor task; later visits only put the same
                // text into the mentor widget and set IsMentorSaid, so feedback plays once.
                if (!string.IsNullOrEmpty(Views[value].MentorFeedbackKey))
                {
                    ShowMentorFeedback(Views[value].MentorFeedbackKey, !Views[value].IsMentorSaid);

                    if (!Views[value].IsMentorSaid)
                    {
                        Views[value].IsMentorSaid = true;
                    }
                }

                // Index -1 matches no view, so every widget is hidden and every surface is
                // unhooked and disabled while the camera moves.
                TurnOnViewObjects(-1);
                _alignViewWithPointTask.targetPoint = Views[value].NavigationPoint;
                _alignViewWithPointTask.Execute();
                // The callback captures value, so it arms the view requested by this set; a later
                // set replaces it before it fires.
                _alignViewWithPointTask.OnCompleteAction = () =>
                {
                    if (_lookAroundWidget != null)
                    {
                        _lookAroundWidget.Show();
                    }

                    TurnOnViewObjects(value);
                };

                // Stored at once, before alignment finishes, so taps and counters already refer to
                // the new view.
                _currentNavPointIndex = value;
            }
        }

        #region Lifecycle

        /// <summary>
        /// Creates the align task and fetches the UI scene that OnMinigameStart and the index
        /// setter rely on, shows progress at 0, builds the atlas and subscribes the progress
        /// handler.
        /// </summary>
        protected override void OnMinigameInit()
        {
            _alignViewWithPointTask = new AlignViewWithPointTask();
            _gameUIScene = NavigationService.Instance.GetLoadedScene<GameUIScene>();
            _gameUIScene.progressWidget.Show(0);
            CreateActionButtonsAtlas();
            OnMinigameProgressChange += OnMinigameProgressChangeHandler;
        }

        protected override void OnMinigameStart()
        {
            // With a single view no look-around widget exists and _lookAroundWidget stays null;
            // the alignment callback checks for null and OnMinigameStop repeats this count test.
            if (Views.Count > 1)
            {
                LookAroundWidgetController lawc = Object.FindObjectOfType<LookAroundWidgetController>();
                _lookAroundWidget = lawc.ShowInstance() as LookAroundWidget;
                _lookAroundWidget.OnNextButtonClick += LookAroundWidget_OnNextButtonClick;
                _lookAroundWidget.OnPrevButtonClick += LookAroundWidget_OnPrevButtonClick;
            }

            foreach (View view in Views)
            {
                foreach (TappableObject obj in view.TappableObjects)
                {
                    if (obj.SurfaceKey.sceneObjectVar.GOBehaviour == null)
                    {
                        obj.SurfaceKey.sceneObjectVar.GOBehaviour = obj.SurfaceKey.sceneObjectVar.GOBehaviour;
                    }

                    SurfaceProperty surface = obj.SurfaceKey.SurfaceProperty;
                    // A missing surface is logged and the loop continues with the next object.
                    if (surface == null)
                    {
                        Debug.LogError(obj.SurfaceKey.sceneObjectVar.GOBehaviour.name + " does not contain " + obj.SurfaceKey.propertyKey + " surface property");
                    }

                    HighlightProperty highlight = obj.HighlightKey.HighlightProperty;
                    if (highlight != null)
                    {
                        // Only enables the component; TurnOnViewObjects turns the highlight on for
                        // the active view.
                        highlight.enabled = true;
                    }
                    else
                    {
                        Debug.LogError(obj.SurfaceKey.sceneObjectVar.GOBehaviour.name + " does not contain " + obj.HighlightKey.propertyKey + " highlight property");
                    }
                }
            }

            // Runs the first camera alignment and arms view 0, so Views must not be empty.
            CurrentNavPointIndex = 0;
        }

        #endregion

        #region Minigame logic

        /// <summary>
        /// Handler for OnSimpleTap on surfaces of the active view; ignored while the mentor widget
        /// is up. It finds the object whose surface raised the event, retires it, then shows a
        /// widget or applies its action.
        /// </summary>
        void Tap(object sender, DraggableEventArgs draggableEventArgs)
        {
            if(_gameUIScene.IsMentorWidgetShowed)
                return;

            // TakeWhile checks this before each view, so the outer scan ends after the view that
            // held the match.
            TappableObject tappedObject = null;

            // Find taped obj
            foreach (View view in Views.TakeWhile(view => tappedObject == null))
            {
                foreach (TappableObject obj in view.TappableObjects)
                {
                    if (obj.SurfaceKey.SurfaceProperty == draggableEventArgs.property)
                    {
                        tappedObject = obj;
                        break;
                    }
                }
            }

            // IsDone keeps TurnOnViewObjects from re-arming the object and is counted by the
            // progress handler.
            tappedObject.IsDone = true;

            var surfaceProperty = tappedObject.SurfaceKey.SurfaceProperty;
            // Unhooking and disabling the surface means each object can be tapped only once.
            surfaceProperty.OnSimpleTap -= Tap;
            surfaceProperty.enabled = false;

            var highlightProperty = tappedObject.HighlightKey.HighlightProperty;
            highlightProperty.TurnOff();
            highlightProperty.enabled = false;

            // With no sprite key no widget is made and the action runs at once.
            if (!string.IsNullOrEmpty(tappedObject.Button.ActionButtonSprite.resourceKey))
            {
                Widget widget = null;

                // Create callback button
                if (tappedObject.Button.StateCallbacks.Count > 0)
                {
                    // With state callbacks a clickable button appears at the object's point, and
                    // LaunchTapAction waits until it is clicked.
                    ActionButtonWidgetController actButWidgetFactory = Object.FindObjectOfType<ActionButtonWidgetController>();
                    widget = actButWidgetFactory.CreateWidget(tappedObject.Button.ActionButtonPosition.PointBehaviour.pointTransform, _actionButtonsAtlas, tappedObject.Button.ActionButtonSprite.Texture.name);
                    // Local copy that the click closure captures.
                    var obj = tappedObject;
                    ((ActionButtonWidget)widget).OnButtonClick += () =>
                    {
                        // Uses the view index current at click time to remove the widget.
                        Views[_currentNavPointIndex].Widgets.Remove(widget);
                        actButWidgetFactory.DestroyWidget(widget);
                        LaunchTapAction(obj);
                    };
                }
                else // Create checkmark
                {
                    // Without state callbacks a checkmark widget is shown and the action runs
                    // immediately.
                    CheckCrossWidgetController checkCrossWidgetController = Object.FindObjectOfType<CheckCrossWidgetController>();
                    widget = checkCrossWidgetController.CreateWidget(tappedObject.Button.ActionButtonPosition.PointBehaviour.pointTransform, _actionButtonsAtlas, tappedObject.Button.ActionButtonSprite.Texture.name);
                    LaunchTapAction(tappedObject);
                }

                // Stored on the active view so TurnOnViewObjects shows or hides it when the view
                // changes.
                Views[_currentNavPointIndex].Widgets.Add(widget);
            }
            else
            {
                LaunchTapAction(tappedObject);
            }
        }

        private void LaunchTapAction(TappableObject tappedObject)
        {
            // Counts correct objects across all views; every tap, correct or not, adds one share.
            // Example: views with 3 and 1 correct objects give 0.25 per tap, so four taps reach 1.
            int maxCount = Views.Sum(view => view.TappableObjects.Count(x => x.IsCorrect));
            Progress += 1.0f / maxCount;

            // Entries with an empty object ID or empty state are skipped.
            foreach (TappableObject.AffectedObject affectedObj in tappedObject.Button.StateCallbacks)
            {
                if (!string.IsNullOrEmpty(affectedObj.Id.ObjectID) && !string.IsNullOrEmpty(affectedObj.State))
                {
                    affectedObj.Id.GOBehaviour.SetState(affectedObj.State);
                }
            }

            if (!string.IsNullOrEmpty(tappedObject.MentorFeedbackKey))
            {
                ShowMentorFeedback(tappedObject.MentorFeedbackKey);
            }

            // Refreshed for the active view even when the counter widget is hidden.
            RefreshCounter();
        }

        /// <summary>
        /// With show true the mentor task runs; with false only the existing mentor widget's text
        /// is replaced by the localized value.
        /// </summary>
        private void ShowMentorFeedback(string key, bool show = true)
        {
            SGtMentorShowTask mentorTask = new SGtMentorShowTask();
            mentorTask.locStringVar.resourceKey = key;

            if (show)
            {
                mentorTask.Execute();
            }
            else
            {
                MentorWidget mn = _gameUIScene.mentorWidget;
                mn.Text = mentorTask.locStringVar.Value;
            }
        }

        /// <summary>
        /// Activates the view at index and deactivates all others; -1 deactivates every view.
        /// Objects already done are skipped, so their surfaces stay disabled.
        /// </summary>
        private void TurnOnViewObjects(int index)
        {
            for (int i = 0; i < Views.Count; i++)
            {
                foreach (Widget widget in Views[i].Widgets)
                {
                    if (i == index)
                    {
                        widget.Show();
                    }
                    else
                    {
                        widget.Hide();
                    }
                }

                foreach (TappableObject obj in Views[i].TappableObjects)
                {
                    if (obj.IsDone)
                        continue;

                    if (obj.SurfaceKey.sceneObjectVar.GOBehaviour == null)
                    {
                        obj.SurfaceKey.sceneObjectVar.GOBehaviour = obj.SurfaceKey.sceneObjectVar.GOBehaviour;
                    }

                    SurfaceProperty surface = obj.SurfaceKey.SurfaceProperty;
                    if (surface != null)
                    {
                        if (i == index)
                        {
                            // The setter always calls this with -1 before the real index,
                            // unhooking every surface, so this += never stacks a second Tap
                            // handler.
                            surface.OnSimpleTap += Tap;
                            surface.enabled = true;
                        }
                        else
                        {
                            surface.OnSimpleTap -= Tap;
                            surface.enabled = false;
                        }
                    }
                    else
                    {
                        Debug.LogError(obj.SurfaceKey.sceneObjectVar.GOBehaviour.name + " does not contain " + obj.SurfaceKey.propertyKey + " surface property");
                    }

                    HighlightProperty highlight = obj.HighlightKey.HighlightProperty;
                    if (highlight != null)
                    {
                        if (i == index)
                        {
                            // Active objects glow in _boostColor.
                            highlight.TurnOn(_boostColor);
                        }
                        else
                        {
                            highlight.TurnOff();
                        }
                    }
                    else
                    {
                        Debug.LogError(obj.SurfaceKey.sceneObjectVar.GOBehaviour.name + " does not contain " + obj.HighlightKey.propertyKey + " highlight property");
                    }
                }
            }

            // The counter is shown only for a view with at least one wrong object.
            if (index != -1 && Views[index].GotWrongObjects)
            {
                _gameUIScene.counterWidget.Show();
                RefreshCounter();
            }
            else
            {
                _gameUIScene.counterWidget.Hide();
            }
        }

        #endregion

        #region LookAroundWidget

        private void LookAroundWidget_OnPrevButtonClick()
        {
            if(_gameUIScene.IsMentorWidgetShowed)
                return;
            // Mathf.Repeat wraps the index: at 0 with 3 views, -1 becomes 2. The widget is hidden
            // here and shown again by the alignment callback.
            CurrentNavPointIndex = (int) Mathf.Repeat(CurrentNavPointIndex - 1, Views.Count);
            _lookAroundWidget.Hide();
        }

        private void LookAroundWidget_OnNextButtonClick()
        {
            if(_gameUIScene.IsMentorWidgetShowed)
                return;
            // At 2 with 3 views, 3 wraps to 0.
            CurrentNavPointIndex = (int) Mathf.Repeat(CurrentNavPointIndex + 1, Views.Count);
            _lookAroundWidget.Hide();
        }

        #endregion

        #region Counter

        /// <summary>
        /// Counts only correct objects in the active view; wrong ones are left out. Example: 3
        /// correct objects with 1 done shows "1/3".
        /// </summary>
        private void RefreshCounter()
        {
            int correctObjectsAmonths =
                Views[_currentNavPointIndex].TappableObjects.Count(objData => objData.IsCorrect && objData.IsDone);

            _gameUIScene.counterWidget.Text = correctObjectsAmonths + "/" +
                                                Views[_currentNavPointIndex].TappableObjects.Count(x => x.IsCorrect);
        }

        #endregion

        #region Progress

        /// <summary>
        /// Shows the new progress and finishes once it is within 0.01 of 1, which allows for float
        /// error from summed shares such as three taps of 1/3.
        /// </summary>
        private void OnMinigameProgressChangeHandler(float progress)
        {
            _gameUIScene.progressWidget.Show(progress);

            if (Math.Abs(progress - 1.0f) < 0.01f)
            {
                int correctObjects = 0;
                int wrongObjects = 0;

                foreach (var view in Views)
                {
                    foreach (var obj in view.TappableObjects)
                    {
                        if (obj.IsDone)
                        {
                            if (obj.IsCorrect)
                            {
                                ++correctObjects;
                            }
                            else
                            {
                                ++wrongObjects;
                            }
                        }
                        else
                        {
                            // Objects never tapped are unhooked and unlit so no more taps arrive.
                            obj.SurfaceKey.SurfaceProperty.OnSimpleTap -= Tap;
                            obj.HighlightKey.HighlightProperty.TurnOff();
                        }
                    }
                }

                // Example: 3 correct and 1 wrong object tapped give maxScore * 3 / 4.
                Score = maxScore*correctObjects /(correctObjects + wrongObjects);

                // A view with wrong objects waits _FINISH_DELAY seconds before Stop; otherwise
                // Stop runs at once.
                if (Views[_currentNavPointIndex].GotWrongObjects)
                {
                    CoroutinesManager.Async(CFinishDelay());
                }
                else
                {
                    Stop();
                }
            }
        }

        #endregion

        #region Overrides of Minigame

        /// <summary>
        /// Hides only the active view's widgets, destroys the atlas, hides progress and counter,
        /// and unhooks the look-around widget under the same count check used to create it.
        /// </summary>
        protected override void OnMinigameStop()
        {
            foreach (Widget widget in Views[_currentNavPointIndex].Widgets)
            {
                widget.Hide();
            }

            Object.Destroy(_actionButtonsAtlas);

            _gameUIScene.progressWidget.Hide();
            _gameUIScene.counterWidget.Hide();

            if (Views.Count > 1)
            {
                _lookAroundWidget.OnNextButtonClick -= LookAroundWidget_OnNextButtonClick;
                _lookAroundWidget.OnPrevButtonClick -= LookAroundWidget_OnPrevButtonClick;
                _lookAroundWidget.Hide();
            }

            // Cleared so an alignment that completes late does not re-arm a view.
            _alignViewWithPointTask.OnCompleteAction = null;
        }

        #endregion

        #region Coroutines

        private IEnumerator CFinishDelay()
        {
            yield return new WaitForSeconds(_FINISH_DELAY);
            Stop();
        }

        #endregion

        /// <summary>
        /// Serialized view config; Widgets and IsMentorSaid are runtime state excluded from JSON.
        /// GotWrongObjects is true when any object has IsCorrect false.
        /// </summary>
        [Serializable]
        public class View
        {
            public GameObjectPointVar NavigationPoint = new GameObjectPointVar();

            public string MentorFeedbackKey = string.Empty;

            public List<TappableObject> TappableObjects = new List<TappableObject>();

            private List<Widget> _widgets = new List<Widget>();

            private bool _isMentorSaid;

            [JsonIgnore]
            public bool GotWrongObjects
            {
                get { return TappableObjects.Any(x => !x.IsCorrect); }
            }

            [JsonIgnore]
            public List<Widget> Widgets
            {
                get { return _widgets; }
                set { _widgets = value; }
            }

            [JsonIgnore]
            public bool IsMentorSaid
            {
                get { return _isMentorSaid; }
                set { _isMentorSaid = value; }
            }
        }

        /// <summary>
        /// Collects each distinct texture from objects with a sprite key; the Contains check drops
        /// duplicates before the atlas is packed.
        /// </summary>
        private void CreateActionButtonsAtlas()
        {
            List<Texture2D> textures = new List<Texture2D>();
            foreach (var view in Views)
            {
                foreach (var obj in view.TappableObjects)
                {
                    if (!string.IsNullOrEmpty(obj.Button.ActionButtonSprite.resourceKey) && !textures.Contains(obj.Button.ActionButtonSprite.Texture))
                    {
                        textures.Add(obj.Button.ActionButtonSprite.Texture);
                    }
                }
            }

            _actionButtonsAtlas = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
            NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, _actionButtonsAtlas, textures.ToArray());
        }

        /// <summary>
        /// Config for one tappable object; IsCorrect defaults to true, and IsDone is runtime state
        /// excluded from JSON.
        /// </summary>
        [Serializable]
        public class TappableObject
        {
            public SurfaceVar SurfaceKey;
            public HighlightVar HighlightKey;
            public ActionButton Button;
            public bool IsCorrect = true;

            public string MentorFeedbackKey = string.Empty;

            private bool _isDone;

            [JsonIgnore]
            public bool IsDone
            {
                get { return _isDone; }
                set { _isDone = value; }
            }

            /// <summary>
            /// A non-empty StateCallbacks list makes Tap show a clickable button instead of a
            /// checkmark.
            /// </summary>
            [Serializable]
            public class ActionButton
            {
                public GameObjectPointVar ActionButtonPosition;
                public Texture2DResourceVar ActionButtonSprite;
                public List<AffectedObject> StateCallbacks;
            }

            [Serializable]
            public class AffectedObject
            {
                public GameObjectSceneVar Id;
                public string State;
            }
        }

        /// <summary>
        /// Debug path that retires every object in every view, wrong ones included, and runs
        /// LaunchTapAction for each, so Progress rises once per object.
        /// </summary>
        public override void OnDebugFinishRight()
        {
            foreach (View view in Views)
            {
                foreach (TappableObject obj in view.TappableObjects)
                {
                    obj.IsDone = true;

                    var surfaceProperty = obj.SurfaceKey.SurfaceProperty;
                    surfaceProperty.OnSimpleTap -= Tap;
                    surfaceProperty.enabled = false;

                    var highlightProperty = obj.HighlightKey.HighlightProperty;
                    highlightProperty.TurnOff();
                    highlightProperty.enabled = false;

                    LaunchTapAction(obj);
                }

                foreach (Widget widget in view.Widgets)
                {
                    widget.Hide();
                }
            }
        }

        /// <summary>
        /// Reuses the right-answer path.
        /// </summary>
        public override void OnDebugFinishWrong()
        {
            OnDebugFinishRight();
        }
    }
}
