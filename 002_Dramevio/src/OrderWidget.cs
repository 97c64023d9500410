/*
 * Lets the player arrange task cards by dragging them from an origin grid into a result grid, and
 * reports the chosen order as an array of keys. AddOriginTask creates the cards and subscribes to
 * their drop events. A drop moves the card under one grid, and drag end then rebuilds both lists
 * from the grids' children and fills the key array. That same array instance goes to both state
 * change and completion listeners, so a listener that keeps it sees later changes unless it copies
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class OrderWidget : Widget
{
    [SerializeField]
    private List<Dramevio.UI.OrderWidgetTask> _originList = new List<Dramevio.UI.OrderWidgetTask>();
    [SerializeField]
    private List<Dramevio.UI.OrderWidgetTask> _resultList = new List<Dramevio.UI.OrderWidgetTask>();

    [SerializeField]
    private GameObject _cmplBtn;
    [SerializeField]
    private GameObject _originGrid;
    [SerializeField]
    private GameObject _resultGrid;
    [SerializeField]
    private GameObject _taskPref;

    /// <summary>
    /// Result keys in the order of the result grid's children, padded with empty strings: slot i
    /// holds the key of the i-th child.
    /// </summary>
    private string[] _resKeys;

    public delegate void OrderCmpl(string[] keys);

    public event OrderCmpl OnOrderComplete;
    public event OrderCmpl OnOrderStateChange;

    /// <summary>
    /// Returns null when no card has the key; if keys repeat, the first card in list order wins.
    /// Both lists show the state as of the last drag end or added card.
    /// </summary>
    public Dramevio.UI.OrderWidgetTask GetTaskFromOriginList(string key)
    {
        return _originList.FirstOrDefault(item => item.tKey == key);
    }

    public Dramevio.UI.OrderWidgetTask GetTaskFromResultList(string key)
    {
        return _resultList.FirstOrDefault(item => item.tKey == key);
    }

    void OnEnable()
    {
        // Eleven slots, matching the result capacity checked in Task_OnAreaDrop. It is created
        // on the first enable and kept, so the current order survives a hide and show.
        if (_resKeys == null)
        {
            _resKeys = new string[11];
        }
    }

    public void AddOriginTask(string key, string taskName)
    {
        GameObject go = NGUITools.AddChild(_originGrid, _taskPref);
        Dramevio.UI.OrderWidgetTask task = go.GetComponent<Dramevio.UI.OrderWidgetTask>();

        task.tKey = key;
        task.TaskName = taskName;
        task.gameObject.name = "OW_Task - " + task.tKey;

        task.OnTaskDragStart += Task_OnDragStart;
        task.OnTaskDrag += Task_OnDrag;
        task.OnTaskDragEnd += Task_OnDragEnd;
        task.OnTaskAreaDrop += Task_OnAreaDrop;
        task.OnTaskBaseDrop += Task_OnBaseDrop;
        task.OnTaskMissingSurfaceDrop += Task_OnMissingSurfaceDrop;

        _originList.Add(task);

        // Lays the new card out in the origin grid together with the cards already there.
        _originGrid.GetComponent<UIGrid>().Reposition();
    }

    #region Task Callbacks

    void Task_OnDragStart(Dramevio.UI.OrderWidgetTask task)
    {
    }

    void Task_OnDrag(Dramevio.UI.OrderWidgetTask task)
    {
    }

    void Task_OnDragEnd(Dramevio.UI.OrderWidgetTask task)
    {
        UpdateLists();
    }

    /// <summary>
    /// Moving the parent puts the card in the other grid. MarkParentAsChanged lets NGUI widgets
    /// refresh after the move, and the collider is switched on so the card receives input in its
    /// new place.
    /// </summary>
    void SetTaskToOrigin(Dramevio.UI.OrderWidgetTask task)
    {
        task.transform.parent = _originGrid.transform;
        NGUITools.MarkParentAsChanged(task.gameObject);
        _originGrid.GetComponent<UIGrid>().Reposition();
        task.GetComponent<Collider>().enabled = true;
    }

    void SetTaskToResult(Dramevio.UI.OrderWidgetTask task)
    {
        task.transform.parent = _resultGrid.transform;
        NGUITools.MarkParentAsChanged(task.gameObject);
        _resultGrid.GetComponent<UIGrid>().Reposition();
        task.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Rebuilds both lists from the grids' current children, so the lists follow whatever moves the
    /// drop handlers made. Example: if the result grid has children A and B and the array has
    /// eleven slots, slots 0 and 1 get the keys of A and B, and slots 2 to 10 become empty.
    /// </summary>
    void UpdateLists()
    {
        _originList.Clear();
        _resultList.Clear();

        for (int i = 0; i < _originGrid.transform.childCount; i++)
        {
            _originList.Add(_originGrid.transform.GetChild(i).GetComponent<Dramevio.UI.OrderWidgetTask>());
        }

        for (int i = 0; i < _resultGrid.transform.childCount; i++)
        {
            _resultList.Add(_resultGrid.transform.GetChild(i).GetComponent<Dramevio.UI.OrderWidgetTask>());

            // Needs the result grid to hold no more children than _resKeys has slots, which is the
            // limit Task_OnAreaDrop checks against.
            _resKeys[i] = _resultList[i].tKey;
        }

        // Clears slots left from a longer earlier order, so removed cards do not stay in the
        // report.
        for (int i = _resultList.Count; i < _resKeys.Length; i++)
        {
            _resKeys[i] = string.Empty;
        }

        if (OnOrderStateChange != null)
        {
            OnOrderStateChange(_resKeys);
        }
    }

    /// <summary>
    /// Once the result list holds eleven cards, every area drop sends the card back to the origin
    /// grid, including a card that is already in the result grid. Below that count the type of the
    /// drop area picks the grid, and a surface of any other type changes nothing. The surface must
    /// carry an OrderDropArea component.
    /// </summary>
    void Task_OnAreaDrop(Dramevio.UI.OrderWidgetTask task, GameObject surface)
    {
        if (_resultList.Count == 11)
        {
            SetTaskToOrigin(task);
            return;
        }

        Dramevio.UI.OrderDropArea area = surface.GetComponent<Dramevio.UI.OrderDropArea>();

        if (area.aType == Dramevio.UI.OrderDropAreaType.Original)
        {
            SetTaskToOrigin(task);
        }
        else if(area.aType == Dramevio.UI.OrderDropAreaType.Result)
        {
            SetTaskToResult(task);
        }
    }

    /// <summary>
    /// A drop on the base and a drop on no surface both send the card back to the origin grid.
    /// </summary>
    void Task_OnBaseDrop(Dramevio.UI.OrderWidgetTask task)
    {
        SetTaskToOrigin(task);
    }

    void Task_OnMissingSurfaceDrop(Dramevio.UI.OrderWidgetTask task)
    {
        SetTaskToOrigin(task);
    }

    #endregion

    #region UI

    /// <summary>
    /// Lays out both grids again every time the widget is shown.
    /// </summary>
    public override void Show()
    {
        NGUITools.SetActive(this.gameObject, true);

        _originGrid.GetComponent<UIGrid>().Reposition();
        _resultGrid.GetComponent<UIGrid>().Reposition();
    }

    public override void Hide()
    {
        NGUITools.SetActive(this.gameObject, false);
    }

    /// <summary>
    /// DestroyImmediate empties the grids before this method returns. Only cards held in a list are
    /// removed, and a card is in a list once it has been added or after a drag end.
    /// </summary>
    public void Clear()
    {
        foreach(Dramevio.UI.OrderWidgetTask task in _originList)
        {
            DestroyImmediate(task.gameObject);
        }

        foreach (Dramevio.UI.OrderWidgetTask task in _resultList)
        {
            DestroyImmediate(task.gameObject);
        }

        _originList.Clear();
        _resultList.Clear();

        // The kept order goes with the cards, so a new set of cards does not report it.
        for (int i = 0; _resKeys != null && i < _resKeys.Length; i++)
        {
            _resKeys[i] = string.Empty;
        }
    }

    public void ShowCompleteBtn()
    {
        NGUITools.SetActive(_cmplBtn, true);
    }

    public void HideCompleteBtn()
    {
        NGUITools.SetActive(_cmplBtn, false);
    }

    /// <summary>
    /// Gives listeners the shared key array as UpdateLists last built it. Before any drag end its
    /// slots are null, and after Clear they are empty strings.
    /// </summary>
    public void CompleteClick()
    {
        if (OnOrderComplete != null)
        {
            OnOrderComplete(_resKeys);
        }
    } 

    #endregion UI
}
