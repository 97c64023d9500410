/*
 * Shows three NGUI sliders: a main value, a pattern value and a finish area. It tints a set of
 * arrow sprites by how far apart the main and pattern values are. The public change handlers raise
 * the value events. While the widget is enabled it subscribes itself to both value events, so each
 * raised change recolors the arrows. Show with arguments sets every value first and then activates
 * the object.
 */
using System;
using UnityEngine;

public class SliderWidget : UnityEngine.MonoBehaviour
{
	public delegate void OnValueChangeHandler(float newPosition);
	public delegate void OnThumbClickHander();

	public event OnValueChangeHandler OnMainValueChange;
	public event OnValueChangeHandler OnPatternValueChange;
	public event OnThumbClickHander OnThumbPush;

	[SerializeField]
	private Color _arrowFarColor;
	
	[SerializeField]
	private Color _arrowMiddleColor;
	
	[SerializeField]
	private Color _arrowNearColor;

	[SerializeField]
	private UISprite[] _arrowsSprites;

	[Range(0, 1)]
	public float arrowApproachArea = 0.3f;

	[SerializeField]
	private UISlider _endAreaSlider;

	[SerializeField]
	private UISlider _mainSlider;
	
	[SerializeField]
	private UISlider _patternSlider;
	
	public float MainSliderValue
	{
		get
		{
			return _mainSlider.value;
		}
		set
		{
			_mainSlider.value = Mathf.Clamp(value, 0f, 1f);
		}
	}
	
	public float PatternSliderValue
	{
		get
		{
			return _patternSlider.value;
		}
		set
		{
			_patternSlider.value = Mathf.Clamp(value, 0f, 1f);
		}
	}
	
	public float FinishAreaValue
	{
		get
		{
			return _endAreaSlider.value;
		}
		set
		{
			_endAreaSlider.value = Mathf.Clamp(value, 0f, 1f);
		}
	}	
	
	public float SlidersDifference
	{
		get
		{
			return Mathf.Abs(MainSliderValue - PatternSliderValue);
		}
	}
	
	public bool Visible
	{
		get
		{
			return NGUITools.GetActive(gameObject);
		}
		set
		{
			NGUITools.SetActive(gameObject, value);
		}
	}
	
	public void OnMainSliderValueChange()
	{
		if (OnMainValueChange != null) 
			OnMainValueChange(MainSliderValue);
	}

	public void OnPatternSliderValueChange()
	{
		if (OnPatternValueChange != null) 
			OnPatternValueChange(PatternSliderValue);
	}

	public void OnThumbClick()
	{
		if (OnThumbPush != null) 
			OnThumbPush();
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps exactly one recolor handler
		// attached, even across repeated enable and disable cycles.
		OnMainValueChange += OnAnyValueChange;
		OnPatternValueChange += OnAnyValueChange;
	}

	private void OnDisable()
	{
		OnMainValueChange -= OnAnyValueChange;
		OnPatternValueChange -= OnAnyValueChange;
	}

	private void OnAnyValueChange(float newPosition)
	{
		UpdateArrowColor();
	}
	
	/// <summary>
	/// Arrows blend near to middle for the first half of arrowApproachArea, then middle to far.
	/// Color.Lerp clamps its factor, so any gap at or beyond arrowApproachArea gives the far color.
	/// With an area of 0.3, a gap of 0.1 becomes 0.2 and a factor of about 0.67 between near and
	/// middle. A gap of 0.225 becomes 0.15 and a factor of 0.5 between middle and far.
	/// </summary>
	private void UpdateArrowColor ()
	{
		foreach (var arrowsSprite in _arrowsSprites)
		{
			Color c1;
			Color c2;
			// The gap is the same for every sprite, so all the arrows get one color.
			float difference = SlidersDifference;			

			if (difference > 0.5f*arrowApproachArea)
			{
				difference = (difference - 0.5f*arrowApproachArea)*2;
				c1 = _arrowMiddleColor;
				c2 = _arrowFarColor;
			}
			else
			{
				difference *= 2;
				c1 = _arrowNearColor;
				c2 = _arrowMiddleColor;
			}
			
			arrowsSprite.color = Color.Lerp(c1, c2, difference/arrowApproachArea);
		}	
	}

	/// <summary>
	/// The approach area is stored before activation, but the arrows are not recolored until a
	/// value event is raised.
	/// </summary>
	public void Show(float sliderValue, float patternValue, float finishAreaValue, float approachArea)
	{
		MainSliderValue = sliderValue;
		PatternSliderValue = patternValue;
		arrowApproachArea = approachArea;
		FinishAreaValue = finishAreaValue;
		
		Show();
	}

	public void Show()
	{
		NGUITools.SetActive(gameObject, true);
	}
	
	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
