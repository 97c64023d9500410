/*
 * Runs a pour exercise in which dragging the bottle upward tilts it through its PourState
 * animation. OnMinigameStart hooks the bottle's drag events and links the glass fill, a fill
 * widget and the bottle's pour property. The tilt value lives on the pour property and is shared
 * by the drag handlers and a coroutine that tilts the bottle back after release. When the glass
 * first passes 0.1 fill, the complete button appears. Clicking it unhooks dragging, scores the
 * fill against RightValue and stops the minigame after a delay.
 */
using System;
using System.Collections;
using Dramevio.Common.Tasks;
using Dramevio.Hospitality.Lessons;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;

namespace Dramevio.LessonScenario
{
	[Name("Pour")]
	[Category("Minigames/Basic")]
	public class PourMinigame : Minigame
	{
	    public GameObjectSceneVar
			Glass;

	    public GameObjectSceneVar
			Bottle;

		public string
			PourState;
	    /// <summary>
	    /// Fraction of screen height the finger must travel upward to reach full tilt; with 0.3 on
	    /// a 1000-pixel screen, 300 pixels gives tilt 1.
	    /// </summary>
	    public float RotateSceneLength = 0.3f;
	    public float
			RightValue;
		public int
			MaxValue;

		public float
			LiquidSpeed;

	    public float
			MaxSpillScale;

	    public float
			MinSpillScale;
		public GameObjectPointVar PourWidgetPosition;

		GameUIScene _gameUIScene;

	    FillProperty _glassFillProperty;
        DragProperty _bottleDragProperty;
	    PourProperty _bottlePourProperty;
	    /// <summary>
	    /// Holds the drag property's useMotion value so CompleteButtonClick can restore it after
	    /// OnMinigameStart turns it off.
	    /// </summary>
	    bool _savedUseMotion = true;

	    bool _isCompleteShowed;
	    UnityEngine.Coroutine _returnCoroutine;
	    /// <summary>
	    /// Tilt removed per frame by ReturnBottle; from full tilt 1 the bottle takes about 100
	    /// frames to come upright.
	    /// </summary>
	    float _returnSpeed = 0.01f;

	    UnityEngine.Vector2 _initialDragPosition;
        FillWidget _fillwidget;

	    const float _FINISH_DELAY = 2f;

		protected override void OnMinigameInit()
		{
			_gameUIScene = AppNavigationService.NavigationService.Instance.GetLoadedScene<GameUIScene>();

			// Starts the bottle at the untilted frame of its pour animation.
			Bottle.GOBehaviour.SetState(PourState, 0f);
		}

	    protected override void OnMinigameStart()
	    {
		    _isCompleteShowed = false;
		    _glassFillProperty = Glass.GOBehaviour.GetProperty<FillProperty>();
		    _bottleDragProperty = Bottle.GOBehaviour.GetProperty<DragProperty>();
				_bottlePourProperty = Bottle.GOBehaviour.GetProperty<PourProperty>();
		    _savedUseMotion = _bottleDragProperty.useMotion;
		    // useMotion stays off while the drag events drive the tilt, and the saved value is put
		    // back on completion.
		    _bottleDragProperty.useMotion = false;
            _bottleDragProperty.OnDragStart += OnDragStart;
            _bottleDragProperty.OnDrag += OnDrag;
            _bottleDragProperty.OnDragEnd += OnDragEnd;
            _bottleDragProperty.enabled = true;
			// The glass fill is initialised before the pour property, which receives it in its own
			// Init.
			_glassFillProperty.Init(MaxSpillScale, MinSpillScale, _bottlePourProperty.LiquidMaterial);
            var widgetProvider = UnityEngine.Object.FindObjectOfType<FillWidgetController>();
            _fillwidget = widgetProvider.CreateWidget(PourWidgetPosition.PointBehaviour.pointTransform, MaxValue, "Oz.");
            _bottlePourProperty.Init(_glassFillProperty, _fillwidget, LiquidSpeed, MaxSpillScale);
	    }

        void OnDragStart(object sendr, DragProperty.DraggableEventArgs e)
        {
            // A new grab cancels a running return, so the coroutine and OnDrag don't both write
            // the tilt.
            if (_returnCoroutine != null)
            {
                UnitySingleton<CoroutinesManager>.Instance.StopCoroutine(_returnCoroutine);
                _returnCoroutine = null;
            }

            // Tilt is measured from where this grab began, so each new drag starts from zero
            // upward distance.
            _initialDragPosition = e.gesture.position;
        }

	    void OnDrag(object sendr, DragProperty.DraggableEventArgs e)
	    {
		    float disrance = e.gesture.position.y - _initialDragPosition.y;
		    // Upward distance as a share of screen height, divided by RotateSceneLength and
		    // clamped to 0..1. For example, 150 px up on a 1000 px screen with 0.3 gives 0.5, and
		    // dragging downward gives 0.
		    _bottlePourProperty.RotatePosition = UnityEngine.Mathf.Clamp01(disrance / UnityEngine.Screen.height / RotateSceneLength);
		    Bottle.GOBehaviour.SetState(PourState, _bottlePourProperty.RotatePosition);

		    // The complete button is shown once, the first time the fill exceeds 0.1.
		    if (_glassFillProperty.CurrentFill > 0.1f && !_isCompleteShowed)
		    {
				_gameUIScene.completeButtonWidget.Show(CompleteButtonClick);
			    _isCompleteShowed = true;
		    }
	    }

        void OnDragEnd(object sendr, DragProperty.DraggableEventArgs e)
        {
            // The coroutine handle is kept so the next OnDragStart can stop it.
            _returnCoroutine = CoroutinesManager.Async(ReturnBottle());
        }

	    void CompleteButtonClick()
	    {
            // Handlers are unhooked and dragging disabled before scoring, so the bottle can no
            // longer be dragged after this point.
            _bottleDragProperty.OnDragStart -= OnDragStart;
            _bottleDragProperty.OnDrag -= OnDrag;
		    _bottleDragProperty.OnDragEnd -= OnDragEnd;
		    _bottleDragProperty.useMotion = _savedUseMotion;
		    _bottleDragProperty.enabled = false;

		    // A fill above 1 scores zero. Otherwise the distance from RightValue decides: within
		    // 0.1 gives full marks, beyond 0.2 gives zero, and in between the score drops
		    // linearly. For example, a distance of 0.15 gives about half of maxScore, truncated to
		    // an int.
		    if (_glassFillProperty.CurrentFill > 1f)
		    {
				// spill too much
				Score = 0;
			}
			else
		    {
				float diff = UnityEngine.Mathf.Abs(RightValue - _glassFillProperty.CurrentFill);
		        if (diff <= 0.1f)
		        {
					// the best result
					Score = maxScore;
			    }
		        else if (diff > 0.2f)
		        {
					// worst result
					Score = 0;
			    }
				else
				{
					// partially correct result
					Score = (int) (maxScore * (1f - ((diff - 0.1f) * 10)));
				}
		    }
            _fillwidget.PlayBlinkAnimation(GetColor((float)Score / (float) maxScore));

		    CoroutinesManager.Async(CFinishDelay());
	    }

	    UnityEngine.Color GetColor(float val)
	    {
		    // Maps 0..1 from red through yellow to green: 0 gives (1,0,0), 0.5 gives (1,1,0), 0.75
		    // gives (0.5,1,0) and 1 gives (0,1,0).
		    if (val <= 0.5f)
		    {
			    return new UnityEngine.Color(1f, val * 2f, 0f);
		    }
		    return new UnityEngine.Color((1f - val) * 2f, 1f, 0f);
	    }

	    IEnumerator CFinishDelay()
        {
            yield return new UnityEngine.WaitForSeconds(_FINISH_DELAY);
            Stop();
		}

        IEnumerator ReturnBottle()
        {
            // Steps the tilt down each frame and ends once it drops below zero, so the last step
            // leaves a value just under zero.
            while (_bottlePourProperty.RotatePosition >= 0f)
            {
                _bottlePourProperty.RotatePosition -= _returnSpeed;
                Bottle.GOBehaviour.SetState(PourState, _bottlePourProperty.RotatePosition);
                yield return new UnityEngine.WaitForEndOfFrame();
            }
        }

	    protected override void OnMinigameStop()
	    {
		    // Removes the widget created in OnMinigameStart.
		    UnityEngine.Object.Destroy(_fillwidget.gameObject);
	    }

	    public override void OnDebugFinishRight()
	    {
		    // Both debug finishes set the fill directly and then run the normal scoring.
		    // RightValue yields full marks, while 2 exceeds 1 and yields zero.
		    _glassFillProperty.CurrentFill = RightValue;
		    CompleteButtonClick();
	    }

	    public override void OnDebugFinishWrong()
	    {
		    _glassFillProperty.CurrentFill = 2f;
		    CompleteButtonClick();
	    }
	}
}
