/*
 * Drag-and-drop ordering widget. Tasks are added to a scrollable grid and dragged into a
 * row-by-column set of numbered placeholders. Each change rebuilds a key array indexed by
 * placeholder position and raises OnSequenceStateChange with it. SetPlaceHolders must run before
 * AddOrderTask, since it creates both lists and the key array. OnEnable caches the scroll view and
 * how many cells fit, which UpdateArrows and the arrow buttons depend on. FinishRight and
 * FinishWrong fill placeholders from a key list through the same drop handler a user drag uses.
 */
using UnityEngine;
using System.Collections.Generic;
using Dramevio.UI;
using System.Linq;

public class SequenceWidget : Widget
{
    public string Title
    {
        get
        {
            return _titleLabel.text;
        }
        set
        {
            _titleLabel.text = value;
        }
    }

    /// <summary>
    /// Setting this shows or hides the number on the placeholders that exist at that moment, so it
    /// must be set after SetPlaceHolders to affect new ones.
    /// </summary>
    public bool Ordered    
    {
        get
        {
            return _ordered;
        }
        set
        {
            _ordered = value;
            ShowOrderNumbers(value);
        }
    }

    private void ShowOrderNumbers(bool state)
    {
        foreach(OrderPlaceHolder ph in _phList)
        {
            ph.ShowNumber(state);
        }
    }

    /// <summary>
    /// Returns the first added task with this key, or null when none matches.
    /// </summary>
    private OrderTask GetTask(string key)
    {
        return _tList.FirstOrDefault(item => item.tKey == key);
    }

    /// <summary>
    /// Read only by AddOrderTask; tasks added while it is unset keep whatever atlas their prefab
    /// has.
    /// </summary>
    public UIAtlas Atlas { set { _currentAtlas = value; } }

    public delegate void SequenceCmpl(string[] keys);
    public event SequenceCmpl OnSequenceComplete;
    public event SequenceCmpl OnSequenceStateChange;
    [SerializeField]
    private UnityEngine.GameObject _cmplBtn;
    [SerializeField]
    private UISprite _leftBtnSprite;
    [SerializeField]
    private UnityEngine.GameObject _phGrid;
    [SerializeField]
    private List<OrderPlaceHolder> _phList;
    [SerializeField]
    private UnityEngine.GameObject _phPref;
    [SerializeField]
    private UISprite _rightBtnSprite;
    [SerializeField]
    private UnityEngine.GameObject _tGrid;
    [SerializeField]
    private List<OrderTask> _tList;
    [SerializeField]
    private UnityEngine.GameObject _tPref;
    [SerializeField]
    private UILabel _titleLabel;
    private OrderPlaceHolder _currentPh;
    /// <summary>
    /// One slot per placeholder, in placeholder order; an empty slot holds string.Empty. The same
    /// array instance is passed to both events, so a listener that keeps it sees later updates.
    /// </summary>
    private string[] _keys;
    /// <summary>
    /// Number of task cells that fit across the scroll panel, e.g. a 400-wide view with 100-wide
    /// cells gives 4.
    /// </summary>
    private float _ratio;
    private UIScrollView _tasksScrollView;
    private float _delta;
    private bool _ordered;
    private UIAtlas _currentAtlas;

    /// <summary>
    /// Builds row*colums placeholders numbered from 1, e.g. 2 rows and 3 colums give PlaceHolder-1
    /// to PlaceHolder-6, three per line. It starts new placeholder and task lists without
    /// destroying earlier objects; ClearData does that.
    /// </summary>
    public void SetPlaceHolders(int row, int colums)//instantiate placeholders
    {
        int totalNum = row * colums;
        _phGrid.GetComponent<UIGrid>().maxPerLine = colums;
        _currentPh = null;
        _phList = new List<OrderPlaceHolder>();
        _tList = new List<OrderTask>();
        for (int i = 0; i < totalNum; i++)
        {
            GameObject go = NGUITools.AddChild(_phGrid, _phPref);
            OrderPlaceHolder ph = go.GetComponent<OrderPlaceHolder>();
            ph.Number = i + 1;
            ph.name = "PlaceHolder-" + ph.Number;
            _phList.Add(ph);
        }

        _keys = new string[totalNum];            
        _phGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Creates a task in the task grid and wires its six drag events to this widget's handlers. It
    /// adds to the _tList that SetPlaceHolders creates.
    /// </summary>
    public void AddOrderTask(string key, string iconSprite, string taskName)//Add new Orderable task
    {
        GameObject go = NGUITools.AddChild(_tGrid, _tPref);
        OrderTask task = go.GetComponent<OrderTask>();        
        if(_currentAtlas != null)
            task.AtlasName = _currentAtlas;
        task.tKey = key;
        task.TaskName = taskName;
        task.IconName = iconSprite;
        task.OnTaskDragStart += Task_OnDragStart;
        task.OnTaskDrag += Task_OnDrag;
        task.OnTaskPlaceHolderDrop += Task_OnPHDrop;
        task.OnTaskBaseDrop += Task_OnBaseDrop;
        task.OnTaskMissingSurfaceDrop += Task_OnMissSfDrop;
        task.OnTaskDragEnd += Task_OnDragEnd;
        task.name = "SequenceTask-" + task.tKey;
        _tList.Add(task);

        _tGrid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Sends a task back to the task grid and sets the Vertical drag restriction, where DropIn sets
    /// None.
    /// </summary>
    private void DropOut(OrderTask task)
    {
        task.transform.parent = _tGrid.transform;
        NGUITools.MarkParentAsChanged(task.gameObject);
        _tGrid.GetComponent<UIGrid>().Reposition();
        task.GetComponent<HKUIDragAndDropItem>().restriction = UIDragDropItem.Restriction.Vertical;
    }

    /// <summary>
    /// Parents the task to the placeholder at its origin and records it as that holder's task. The
    /// caller must clear any other holder that still refers to it.
    /// </summary>
    private void DropIn(OrderPlaceHolder ph, OrderTask task)
    {
        ph.Task = task;
        task.transform.parent = ph.transform;
        NGUITools.MarkParentAsChanged(task.gameObject);
        task.transform.localPosition = Vector3.zero;
        task.GetComponent<HKUIDragAndDropItem>().restriction = UIDragDropItem.Restriction.None;
    }

    /// <summary>
    /// Dropped on no valid surface: clear the highlight, detach the task from any holder, return it
    /// to the grid, then republish the keys.
    /// </summary>
    private void Task_OnMissSfDrop(OrderTask task)
    {
        if(_currentPh != null)
        {
            _currentPh.IsHighlighted = false;            
        }
        //If Missing taret than we should remove this task from any holder and reposition greed
        foreach(OrderPlaceHolder ph in _phList)
        {
            if(ph.Task == task)
            {
                ph.Task = null;
            }
        }
        DropOut(task);
        UpdateKeyArr();
    }

    /// <summary>
    /// Dropped on the task area itself; handled the same way as a miss.
    /// </summary>
    private void Task_OnBaseDrop(OrderTask task)
    {
        if (_currentPh != null)
        {
            _currentPh.IsHighlighted = false;
        }
        foreach (OrderPlaceHolder ph in _phList)
        {
            if (ph.Task == task)
            {
                ph.Task = null;
            }
        }
        DropOut(task);
        UpdateKeyArr();
    }

    /// <summary>
    /// Three cases. Free holder: the task leaves its old holder, if any, and moves in. Busy holder,
    /// task from another holder: the two tasks swap. For example, with A in 1 and C in 3, dropping
    /// A on 3 leaves C in 1 and A in 3. Busy holder, task from the grid: the occupant goes back to
    /// the grid.
    /// </summary>
    private void Task_OnPHDrop(OrderTask newTask, OrderPlaceHolder newPh)
    {
        if(_currentPh != null)
        {
            _currentPh.IsHighlighted = false;
        }
        //If newPH is free than we should remove task from any Holder and add it to new
        if(newPh.Task == null)
        {
            foreach (OrderPlaceHolder ph in _phList)
            {
                if (ph.Task == newTask)
                {
                    ph.Task = null;
                }
            }
            DropIn(newPh, newTask);
        }
        else    //If newPh is busy with somebodey
        {
            OrderTask busyTask = newPh.Task;
            OrderPlaceHolder existPh = null;
            foreach (OrderPlaceHolder ph in _phList)
            {
                if (ph.Task == newTask)
                {
                    existPh = ph;
                }
            }
            if(existPh != null)//task already placeholded in other holder after we should swap its
            {                                           
                DropIn(newPh, newTask);
                DropIn(existPh, busyTask);
            }
            else
            {                
                DropOut(busyTask);
                DropIn(newPh, newTask);
            }
        }
        UpdateKeyArr();
    }

    /// <summary>
    /// Disables every task's collider during a drag, which keeps tasks out of the raycast hits that
    /// Task_OnDrag scans. Task_OnDragEnd turns them back on.
    /// </summary>
    private void Task_OnDragStart(OrderTask task)
    {
        foreach(OrderTask t in _tList)
        {
            t.GetComponent<Collider>().enabled = false;
        }
    }

    private void Task_OnDragEnd(OrderTask task)
    {
        foreach (OrderTask t in _tList)
        {
            t.GetComponent<Collider>().enabled = true;
        }
    }

    public void ShowCompleteBtn()
    {
        _cmplBtn.SetActive(true);
    }

    public void HideCompleteBtn()
    {
        _cmplBtn.SetActive(false);
    }

    /// <summary>
    /// Tracks the placeholder under the pointer and highlights only that one. Scanning stops at the
    /// first hit carrying an OrderPlaceHolder; a non-placeholder hit seen before it clears the
    /// current highlight. With no hits, the highlight is left as is.
    /// </summary>
    private void Task_OnDrag(OrderTask task)
    {        
        RaycastHit[] hits = Physics.RaycastAll(UICamera.currentRay, float.MaxValue);
        for (int i = 0; i < hits.Length; i++)
        {
            OrderPlaceHolder ph = hits[i].transform.GetComponent<OrderPlaceHolder>();
            if (ph != null)
            {                
                if(ph != _currentPh)
                {
                    if(_currentPh != null)
                    {
                        _currentPh.IsHighlighted = false;
                    }

                    _currentPh = ph;
                    _currentPh.IsHighlighted = true;
                }
                return;
            }
            if(_currentPh != null)
            {
                _currentPh.IsHighlighted = false;
            }
            _currentPh = null;
        }
    }

    /// <summary>
    /// Repositions both grids and refreshes the scroll state, which needs OnEnable to have run.
    /// </summary>
    public override void Show()
    {
        base.Show();
        _tGrid.GetComponent<UIGrid>().Reposition();
        _phGrid.GetComponent<UIGrid>().Reposition();
        UpdateArrows();
    }

    /// <summary>
    /// Refreshes the arrows, then rebuilds _keys from the placeholders by index. After
    /// SetPlaceHolders, _keys and _phList have equal length.
    /// </summary>
    private void UpdateKeyArr()
    {
        UpdateArrows();
        for (int i = 0; i < _keys.Length; i ++)
        {
            if(_phList[i].Task != null)
            {
                _keys[i] = _phList[i].Task.tKey;
            }
            else
            {
                _keys[i] = string.Empty;
            }
        }
        if(OnSequenceStateChange != null)
            OnSequenceStateChange(_keys);
    }

    public void CompleteClick()
    {
        if(OnSequenceComplete != null)
            OnSequenceComplete(_keys);
    }

    /// <summary>
    /// Destroys every task and placeholder object at once and empties both lists. _keys keeps its
    /// old contents until SetPlaceHolders replaces it.
    /// </summary>
    public void ClearData()
    {
        foreach(OrderTask task in _tList)
        {
            DestroyImmediate(task.gameObject);
        }

        foreach(OrderPlaceHolder ph in _phList)
        {
            DestroyImmediate(ph.gameObject);
        }

        _tList.Clear();
        _phList.Clear();
    }

    public void LeftBtnClick()
    {
        // Step is one cell's share of the scroll range: 8 tasks with 4 visible gives 1/(8-4) =
        // 0.25. When fewer tasks exist than fit, the result is negative and the clamp makes it 0.
        _delta = Mathf.Clamp(1f / (_tGrid.transform.childCount - _ratio), 0, 1);
        _tasksScrollView.UpdateScrollbars();
        _tasksScrollView.horizontalScrollBar.value += -_delta;
        _tasksScrollView.UpdateScrollbars();
    }

    public void RightBtnClick()
    {
        _delta = Mathf.Clamp(1f / (_tGrid.transform.childCount - _ratio), 0, 1);
        _tasksScrollView.UpdateScrollbars();
        _tasksScrollView.horizontalScrollBar.value += _delta;
        _tasksScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// Caches the scroll view on the grid's parent and computes _ratio; UpdateArrows and both arrow
    /// buttons rely on these.
    /// </summary>
    void OnEnable()
    {                
        _tasksScrollView = _tGrid.transform.parent.GetComponent<UIScrollView>();
        _ratio = _tGrid.transform.parent.GetComponent<UIPanel>().GetViewSize().x / _tGrid.GetComponent<UIGrid>().cellWidth;
    }

    private void UpdateArrows()
    {
        // All tasks fit: center the bar, hide it and both arrows, stop scrolling, and allow free
        // dragging for every task.
        if (_tGrid.transform.childCount <= _ratio)
        {
            _tasksScrollView.horizontalScrollBar.value = .5f;
            _tasksScrollView.horizontalScrollBar.gameObject.SetActive(false);
            _tasksScrollView.enabled = false;
            _leftBtnSprite.gameObject.SetActive(false);
            _rightBtnSprite.gameObject.SetActive(false);

            foreach(OrderTask task in _tList)
            {
                task.GetComponent<HKUIDragAndDropItem>().restriction = UIDragDropItem.Restriction.None;
            }
        }
        else
        {
            // Turns the scrolling UI back on only when coming from the state where everything fit.
            if(!_tasksScrollView.enabled)
            {
                _tasksScrollView.horizontalScrollBar.gameObject.SetActive(true);
                _tasksScrollView.enabled = true;
                _leftBtnSprite.gameObject.SetActive(true);
                _rightBtnSprite.gameObject.SetActive(true);
            }
            _tasksScrollView.UpdateScrollbars();            
        }
    }

    /// <summary>
    /// Shows both arrows, then hides the left one near the start (below 0.01) and the right one
    /// near the end (above 0.99).
    /// </summary>
    public void OnScrollValueChange(float value)
    {
        if (_tGrid.transform.childCount < _ratio)
        {
            _leftBtnSprite.gameObject.SetActive(false);
            _rightBtnSprite.gameObject.SetActive(false);
            return;
        }

        if (!_leftBtnSprite.gameObject.activeSelf)
        {
            _leftBtnSprite.gameObject.SetActive(true);
        }
        if (!_rightBtnSprite.gameObject.activeSelf)
        {
            _rightBtnSprite.gameObject.SetActive(true);
        }

        if (value < 0.01f)
        {
            _leftBtnSprite.gameObject.SetActive(false);
        }

        if (value > 0.99f)
        {
            _rightBtnSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the task for orderList[i] into placeholder i through the normal drop handler, so swaps
    /// and key updates apply. The list must not be longer than the placeholder list, and GetTask
    /// yields null for an unknown key.
    /// </summary>
    public void FinishRight(List<string> orderList)
    {
        for(int i = 0; i < orderList.Count; i ++)
        {
            Task_OnPHDrop(GetTask(orderList[i]), _phList[i]);
        }
    }

    /// <summary>
    /// Same as FinishRight but in reverse order: with keys a, b, c, placeholder 1 gets c and
    /// placeholder 3 gets a.
    /// </summary>
    public void FinishWrong(List<string> orderList)
    {
        for(int i = 0; i < orderList.Count; i ++)
        {
            Task_OnPHDrop(GetTask(orderList[orderList.Count - i - 1]), _phList[i]);
        }
    }
}
