/*
 * Singleton holding one lazily created SliderWidget: Create instantiates the prefab under the root
 * only when none exists, and both Show overloads create it on demand before forwarding their
 * arguments.
 */
using UnityEngine;

public class SliderWidgetManager : UnitySingleton<SliderWidgetManager> {
	[SerializeField]
	private SliderWidget _widget;
	[SerializeField]
	private GameObject _widgetPrefab;
	[SerializeField]
	private GameObject _widgetsRoot;

	public SliderWidget Create()
	{
		if (!_widget)
		{
			GameObject t_go = NGUITools.AddChild(_widgetsRoot, _widgetPrefab);
			_widget = t_go.GetComponent<SliderWidget>();
		}

		return _widget;
	}

    public void Show(float sliderValue, float patternValue, float finishAreaValue, float approachArea)
    {
        if (!_widget)
        {
            Create();
        }

        _widget.Show(sliderValue, patternValue, finishAreaValue, approachArea);
    }

	public void Show()
	{
		if (!_widget)
		{
			Create();
		}

		_widget.Show();
	}

	/// <summary>
	/// Hide does not create the widget, so Create or Show must have run first.
	/// </summary>
	public void Hide()
	{
		_widget.Hide();
	}
}
