using UnityEngine;

/// <summary>
/// Creates the in-game trolley widget and holds the panel that the trolley's tool grids go under
/// and the background that slides in behind them.
/// </summary>
public class TrolleyWidgetController : WidgetFactoryComp
{
    public GameObject toolsPanel;
    public GameObject toolsBackground;

    /// <summary>
    /// The trolley widget; the first use creates it.
    /// </summary>
    public Widget WidgetGo
    {
        get
        {
            if (_widgetInstance == null)
            {
                _widgetInstance = CreateWidget();
            }

            return _widgetInstance;
        }
    }
}
