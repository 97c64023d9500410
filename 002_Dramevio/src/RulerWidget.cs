/*
 * A vertical gauge whose arrow sprite moves between two fixed local y positions for a value from 0
 * to 1, with text labels at both ends. Setting the value clamps it and moves the arrow at once.
 * Show and Hide switch an inner root object, not this component's own object.
 */
using UnityEngine;

public class RulerWidget : Widget
{
	private const float _MIN_ARROW_POSITION_Y = 71.99f;
	private const float _MAX_ARROW_POSITION_Y = -78.1f;

	[SerializeField]
	private GameObject _root;

	[SerializeField]
	private UISprite _arrowSprite;

	[SerializeField]
	private UILabel _maxValueLabel;

	[SerializeField]
	private UILabel _minValueLabel;

	[SerializeField]
	[Range( 0, 1 )]
	private float _currentValue;

	public float CurrentValue
	{
		get { return _currentValue; }
		set
		{
			_currentValue = Mathf.Clamp( value, 0, 1 );
			UpdateArrowPosition( );
		}
	}

	public string MaxValueText
	{
		get { return _maxValueLabel.text; }
		set { _maxValueLabel.text = value; }
	}

	public string MinValueText
	{
		get { return _minValueLabel.text; }
		set { _minValueLabel.text = value; }	
	}

	public bool Visible
	{
		get { return NGUITools.GetActive(_root); }
		set { NGUITools.SetActive(_root, value); }
	}

	private void UpdateArrowPosition( )
	{
		// The factor covers the distance from the min y to the max y. A value of 0 gives 71.99, a
		// value of 1 gives 71.99 − 150.09 = −78.10, and a value of 0.5 gives about −3.06.
		var y = _currentValue * ( -150.09f ) + _MIN_ARROW_POSITION_Y;
		_arrowSprite.transform.localPosition = new Vector3( _arrowSprite.transform.localPosition.x, y, _arrowSprite.transform.localPosition.z );
	}

	public void Show( float value, string minValueText, string maxValueText )
	{
		CurrentValue = value;
		MinValueText = minValueText;
		MaxValueText = maxValueText;
		Show( );
	}

	public override void Show()
	{
		NGUITools.SetActive( _root, true );
	}

	public override void Hide()
	{
		NGUITools.SetActive( _root, false );
	}
}
