using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// A pop-up that follows a world target through UIFollowTarget and lists action buttons built from
/// a prefab inside a grid. Each button's OnSelected is forwarded to the widget's single OnSelected
/// handler, which Show(target, handler) replaces. Show and Hide switch following on and off
/// together with the object.
/// </summary>
public class SelectActionWidget : MonoBehaviour {

	[SerializeField]
	private GameObject _buttonPref;

	[SerializeField]
	private UIGrid _grid;

	[SerializeField]
	private UIFollowTarget _uiFollow;

	public List<SelectActionButton> actions;

	public EventHandler<SelectedActionEventArgs> OnSelected;

	/// <summary>
	/// Finds or adds a UIFollowTarget on first use, so Target and the cameras can be set before
	/// Start runs.
	/// </summary>
	private UIFollowTarget UIFollow
	{
		get
		{
			if (!_uiFollow)
			{
				_uiFollow = GetComponent<UIFollowTarget>();
			}	
			
			if (!_uiFollow)
			{
				_uiFollow = gameObject.AddComponent<UIFollowTarget>();
			}
			
			return _uiFollow;
		}
	}

	public Transform Target
	{
		get
		{
			return UIFollow.target;
		}

		set
		{
			UIFollow.target = value;
		}
	}

	public Camera UICamera
	{
		get
		{
			return UIFollow.uiCamera;
		}

		set
		{
			UIFollow.uiCamera = value;
		}
	}

	public Camera GameCamera
	{
		get
		{
			return UIFollow.gameCamera;
		}

		set
		{
			UIFollow.gameCamera = value;
		}
	} 

	// Use this for initialization
	void Start () {
		// Init runs before Clear, so the buttons found under the widget at start and the two
		// made by Init are destroyed.
		Init();
		Clear();
	}

	void Init()
	{
		// AddAction needs the grid, so it is found among the children here when it was not
		// assigned.
		if (!_grid)
		{
			_grid = GetComponentInChildren<UIGrid>();
		}

		// Starts a fresh list holding the buttons already under the widget. Clear destroys only
		// the buttons in this list.
		actions = new List<SelectActionButton>();

		SelectActionButton[] uiActions = GetComponentsInChildren<SelectActionButton>();
		foreach (SelectActionButton action in uiActions)
		{
			actions.Add(action);
		}

		AddAction("action1", "arrow", "action1");
		AddAction("action2", "circle", "action2");
	}

	public void AddAction(string actionKey, string spriteKey, string text)
	{
		// The new button is parented under the grid. The prefab must carry a SelectActionButton.
		GameObject actioneButtonGO = NGUITools.AddChild(_grid.gameObject, _buttonPref);
		SelectActionButton actionBtn = actioneButtonGO.GetComponent<SelectActionButton>();
		actionBtn.ActionKey = actionKey;
		actionBtn.SpriteKey = spriteKey;
		actionBtn.Text = text;
		// Routes the button's click to the widget's handler.
		actionBtn.OnSelected += btn_OnSelected;
		actions.Add(actionBtn);
	}

	public void Clear()
	{
		foreach (SelectActionButton btn in actions)
		{
			NGUITools.Destroy(btn.gameObject);
		}
		
		// Emptying the list after destroying means a second Clear does nothing.
		actions.Clear();
	}

    public void Show()
    {
        UIFollow.enabled = true;
        NGUITools.SetActive(gameObject, true);
    }

    public void Show(Transform target, EventHandler<SelectedActionEventArgs> clickHandler)
    {
        Target = target;
        // Assignment replaces any earlier handler, so only one listener receives selections.
        OnSelected = clickHandler;
        Show();
    } 

    public void Hide()
    {
        // Following is disabled while the widget is hidden.
        UIFollow.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }

    #region Control methods
    void btn_OnSelected(object sender, SelectedActionEventArgs e)
	{
		Debug.Log("btn_OnSelected " + e.ActionKey);
		if (OnSelected != null)
		{
			OnSelected(sender, e);
		}
	}
    #endregion
}
