/*
 * Creates the ruler widget under a root object the first time it is needed and reuses it
 * afterwards. Both Show overloads create it if it is missing, but Hide needs it to exist already.
 */
using UnityEngine;

public class RulerManager : UnitySingleton<RulerManager>
{
	[SerializeField]
	private RulerWidget _widget;

	[SerializeField]
	private GameObject _widgetPrefab;

	[SerializeField]
	private GameObject _widgetsRoot;

	public RulerWidget Create( )
	{
		// Unity's overloaded check also treats a destroyed widget as missing, so a destroyed
		// widget is created again.
		if ( !_widget )
		{
			var go = NGUITools.AddChild( _widgetsRoot, _widgetPrefab );
			_widget = go.GetComponent< RulerWidget >( );
		}
		return _widget;
	}
	public void Show( float value, string minValueText, string maxValueText )
	{
		if ( !_widget )
		{
			Create( );
		}

		_widget.Show( value, minValueText, maxValueText );
	}

	public void Show( )
	{
		if ( !_widget )
		{
			Create( );
		}

		_widget.Show( );
	}

	public void Hide( )
	{
		_widget.Hide( );
	}
}
