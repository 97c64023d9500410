/*
 * Runs a drag minigame where the player slides a curtain rod along world Z to open two curtains,
 * then scores how fast they did it. OnMinigameStart resolves the bound properties, turns each
 * curtain's collider bounds into Z borders and subscribes curtainRod_OnDrag. Each drag event moves
 * the rod and turns its Z into an opened fraction for whichever curtain's range holds it, adding
 * that frame's speed to per-side sums. Once both are open, a complete button turns the average
 * speed into Score and stops. OnMinigameStop undoes the enabling and subscription.
 */
using AppNavigationService;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

[Name("OpenCurtains")]
[Category("Minigames/Basic")]
public class CurtainsMinigame : Minigame
{
	public ObjectPropertyVar _leftCurtainSurfaceVar = new ObjectPropertyVar { PropertyType = typeof(SurfaceProperty) };

	public ObjectPropertyVar _leftCurtainSubstateVar = new ObjectPropertyVar { PropertyType = typeof(SubstateProperty) };

	public ObjectPropertyVar _rightCurtainSurfaceVar = new ObjectPropertyVar { PropertyType = typeof(SurfaceProperty) };

	public ObjectPropertyVar _rightCurtainSubstateVar = new ObjectPropertyVar { PropertyType = typeof(SubstateProperty) };

	public ObjectPropertyVar _rodVar = new ObjectPropertyVar { PropertyType = typeof(DragProperty) };

	/// <summary>
	/// Fraction of each curtain's width at its outer edge that the rod cannot reach. With 0.2 the
	/// rod travels 80% of the width, and that 80% counts as fully open.
	/// </summary>
	public float _blockedArea = 0.2f;

	public float _raycastLength = 10f;

	/// <summary>
	/// Target average opening speed, in opened fraction per second; CompleteBtnClick compares the
	/// measured average against it.
	/// </summary>
	public float _idealSpeed = 0.5f;

	private DragProperty _curtainRod;

	private GameObjectBehaviour _rodBehaviour;

	private SubstateProperty _leftCurtainSubstate;

	private SurfaceProperty _leftCurtainSurfaceProperty;

	private SubstateProperty _rightCurtainSubstate;

	private SurfaceProperty _rightCurtainSurfaceProperty;

	/// <summary>
	/// Set once a side reaches 1. After that its branch in curtainRod_OnDrag is skipped, so moving
	/// the rod back neither closes that curtain nor adds speed samples.
	/// </summary>
	private bool _leftFinished;

	private bool _rightFinished;

	private float _prevRightOpenedPercent;

	private float _prevLeftOpenedPercent;

	private Plane _curtainsPlane;

	private float _leftCurnRightBodred;

	private float _leftCurtLeftBorder;

	private float _leftCurtainWidth;

	private GameUIScene _gameUIScene;

	/// <summary>
	/// Per-side sums and sample counts of per-event opening speed, averaged in CompleteBtnClick.
	/// </summary>
	private int _leftSpeedCount;

	private float _leftSpeedSumm;

	private float _rightCurnLeftBodred;

	private float _rightCurtRightBorder;

	private float _rightCurtainWidth;

	private int _rightSpeedCount;

	private float _rightSpeedSumm;

	protected override void OnMinigameStart()
	{
		_gameUIScene = NavigationService.Instance.GetLoadedScene<GameUIScene>();
		_leftCurtainSurfaceProperty = _leftCurtainSurfaceVar.Property as SurfaceProperty;
		_leftCurtainSurfaceProperty.enabled = true;
		_leftCurtainSubstate = _leftCurtainSubstateVar.Property as SubstateProperty;
		_rightCurtainSurfaceProperty = _rightCurtainSurfaceVar.Property as SurfaceProperty;
		_rightCurtainSurfaceProperty.enabled = true;
		_rightCurtainSubstate = _rightCurtainSubstateVar.Property as SubstateProperty;
		_rodBehaviour = _rodVar.Property.goBehaviour;
		_curtainRod = _rodVar.Property as DragProperty;
		_curtainRod.useMotion = false;
		_curtainRod.enabled = true;
		_curtainRod.OnDrag += curtainRod_OnDrag;
		_leftSpeedSumm = 0f;
		_leftSpeedCount = 0;
		_rightSpeedSumm = 0f;
		_rightSpeedCount = 0;
		_curtainsPlane = new Plane(_leftCurtainSurfaceProperty.goBehaviour.transform.forward, _leftCurtainSurfaceProperty.goBehaviour.transform.position);
		// Width is the collider's world Z extent, already including the object's scale.
		_leftCurtainWidth = _leftCurtainSurfaceProperty.GetComponent<Collider>().bounds.size.z;
		// The left curtain opens as rod Z rises from min.z to max.z minus the blocked share.
		// Example: min.z 0, max.z 2, width 2 and blocked 0.2 give borders 0 and 1.6.
		_leftCurtLeftBorder = _leftCurtainSurfaceProperty.GetComponent<Collider>().bounds.max.z - _leftCurtainWidth*_blockedArea;
		_leftCurnRightBodred = _leftCurtainSurfaceProperty.GetComponent<Collider>().bounds.min.z;
		_rightCurtainWidth = _rightCurtainSurfaceProperty.GetComponent<Collider>().bounds.size.z;
		_rightCurnLeftBodred = _rightCurtainSurfaceProperty.GetComponent<Collider>().bounds.max.z;
		// Mirror of the left side: the right curtain opens as rod Z falls from max.z to min.z plus
		// the blocked share.
		_rightCurtRightBorder = _rightCurtainSurfaceProperty.GetComponent<Collider>().bounds.min.z+_rightCurtainWidth*_blockedArea;
		_gameUIScene.progressWidget.Show(0f);
	}

	/// <summary>
	/// Returns null when Plane.Raycast fails, which happens when the ray is parallel to the plane
	/// or the plane lies behind the camera.
	/// </summary>
	private Vector3? GetPointOnCurtainsPlane(Vector2 screenPoint)
	{
		Vector3 pos = new Vector3(screenPoint.x, screenPoint.y, Camera.main.nearClipPlane);
		Ray ray = Camera.main.ScreenPointToRay(pos);
		float enter = _raycastLength;
		if (!_curtainsPlane.Raycast(ray, out enter))
		{
			return null;
		}
		Vector3 point = ray.origin + ray.direction * enter;
		return point;
	}

	private void curtainRod_OnDrag(object sender, DragProperty.DraggableEventArgs e)
	{
		Vector3? pointOnCurtainsPlane = GetPointOnCurtainsPlane(e.gesture.position);
		if (pointOnCurtainsPlane.HasValue)
		{
			// Only Z follows the touch, clamped between the two blocked borders. If the projection
			// fails the rod stays put, but the curtains below are still updated from its position.
			_rodBehaviour.transform.position = new Vector3(_rodBehaviour.transform.position.x, _rodBehaviour.transform.position.y, Mathf.Clamp(pointOnCurtainsPlane.Value.z, _rightCurtRightBorder, _leftCurtLeftBorder));
		}
		float rodPosition = _rodBehaviour.transform.position.z;
		if (rodPosition <= _leftCurtLeftBorder && rodPosition >= _leftCurnRightBodred && !_leftFinished)
		{
			// Fraction over the travel length width*(1-blockedArea). In the example, rod Z 1.2
			// gives 1.2/1.6 = 0.75, and at the clamp 1.6 it gives 1.
			float openedPercent = (rodPosition - _leftCurnRightBodred) / (_leftCurtainWidth * (1f - _blockedArea));
			float speed = (openedPercent - _prevLeftOpenedPercent);
			_prevLeftOpenedPercent = openedPercent;
			_leftCurtainSubstate.RelativeValue = openedPercent;
			// Change since the previous event divided by frame time gives a speed per second. It
			// is negative when the rod moves back.
			_leftSpeedSumm += (float)(speed / Time.deltaTime);
			_leftSpeedCount++;
			// Within 0.0001 of 1 the value snaps to exactly 1, letting the completion check below
			// pass.
			if (System.Math.Abs(_leftCurtainSubstate.RelativeValue - 1f) < 0.0001f)
			{
				_leftCurtainSubstate.RelativeValue = 1f;
				_leftFinished = true;
			}
		}
		if (rodPosition >= _rightCurtRightBorder && rodPosition <= _rightCurnLeftBodred && !_rightFinished)
		{
			// Measured downward from the right curtain's max.z, so lower rod Z opens it further.
			float rightOpenedPercent = ((_rightCurnLeftBodred - rodPosition) / (_rightCurtainWidth * (1f - _blockedArea)));
			float speed2 = (rightOpenedPercent - _prevRightOpenedPercent);
			_prevRightOpenedPercent = rightOpenedPercent;
			_rightCurtainSubstate.RelativeValue = rightOpenedPercent;
			_rightSpeedSumm += (float)(speed2 / Time.deltaTime);
			_rightSpeedCount++;
			if (System.Math.Abs(_rightCurtainSubstate.RelativeValue - 1f) < 0.0001f)
			{
				_rightCurtainSubstate.RelativeValue = 1f;
				_rightFinished = true;
			}
		}
		// Mean of both curtains, so one fully open curtain alone shows 0.5.
		_gameUIScene.progressWidget.Progress = (_leftCurtainSubstate.RelativeValue + _rightCurtainSubstate.RelativeValue) / 2f;
		if (System.Math.Abs(((_leftCurtainSubstate.RelativeValue + _rightCurtainSubstate.RelativeValue) / 2f) - 1f) < 0.0001f)
		{
			_gameUIScene.completeButtonWidget.Show(delegate
			{
				CompleteBtnClick();
			});
		}
	}

	protected override void OnMinigameStop()
	{
		// Disabling and unsubscribing here keeps later drags from moving the rod.
		_leftCurtainSurfaceProperty.enabled = false;
		_rightCurtainSurfaceProperty.enabled = false;
		_curtainRod.enabled = false;
		_curtainRod.OnDrag -= curtainRod_OnDrag;
		_gameUIScene.progressWidget.Hide();
	}

	private void CompleteBtnClick()
	{
		float averageSpeed = (((_leftSpeedSumm / (float)_leftSpeedCount) + (_rightSpeedSumm / (float)_rightSpeedCount)) / 2f);
		// An average at or below the ideal scores full, and faster lowers it. Example: ideal 0.5
		// with average 1.0 gives 0.5, so Score is maxScore*0.5 rounded up.
		float score = Mathf.Clamp(_idealSpeed / averageSpeed, 0f, 1f);
		Score = Mathf.CeilToInt(maxScore * score);
		Stop();
	}
}
