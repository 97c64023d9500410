/*
 * Drives the in-game HUD: it shows or hides a root object, passes UI button clicks on to
 * subscribers through events, tracks on/off state for the face mask and gloves toggles, and shows
 * score text and a fill-based progress bar. Gameplay code subscribes to the events and calls
 * SetButtonActive or SetButtonEnabled to choose which buttons appear or respond. Each visibility
 * change re-lays out both button grids and moves the divider next to the first visible button in
 * the right grid.
 */
using UnityEngine;

public class GameHUDWidget : Widget
{
    [SerializeField]
    private GameObject _root;
    [SerializeField]
    private GameObject _mentorButton;
    [SerializeField]
    private GameObject _reportButton;
    [SerializeField]
    private GameObject _faceMaskButton;
    [SerializeField]
    private GameObject _glovesButton;
    [SerializeField]
    private GameObject _videoHintButton;
    [SerializeField]
    private GameObject _divider;
    [SerializeField]
    private UISprite _faceMaskSprite;
    [SerializeField]
    private UISprite _glovesSprite;
    [SerializeField]
    private UISprite _progressSprite;
    [SerializeField]
    private UISprite _filledStarSprite;
    [SerializeField]
    private UILabel _subtaskScoreLabel;
    [SerializeField]
    private UILabel _totalScoreLabel;
    [SerializeField]
    private UIGrid _gridLeft;
    [SerializeField]
    private UIGrid _gridRight;
    private bool _isFaceMaskEquiped = false;
    private bool _isGlovesEquiped = false;

    public event ClickEvent OnReportBtnClick;
    public event ClickEvent OnMentorBtnClick;
    public event ClickEvent OnVideoHintBtnClick;
    public event ClickEvent OnExitBtnClick;
    public event EquipStateChange OnGlovesStateChange;
    public event EquipStateChange OnFaceMaskStateChange;

    public GameObject ReportButton
    {
        get
        {
            return _reportButton;
        }
    }

    public GameObject FaceMask
    {
        get
        {
            return _faceMaskButton;
        }
    }

    public GameObject Gloves
    {
        get
        {
            return _glovesButton;
        }
    }

    public string SubtaskScoreText
    {
        get
        {
            return _subtaskScoreLabel.text;
        }
        set
        {
            _subtaskScoreLabel.text = value;
        }
    }

    public string TotalScoreText
    {
        get
        {
            return _totalScoreLabel.text;
        }
        set
        {
            _totalScoreLabel.text = value;
        }
    }

    public float ScoreValue {
        set {
            //if we are above the first star and we havent reached it before
            if(value >= .5f && _progressSprite.fillAmount < .5f) {
                _filledStarSprite.color = _progressSprite.color;
                _filledStarSprite.GetComponentInParent<TweenScale>().enabled = true;
            }
            _progressSprite.fillAmount = value; 
        }
    }

    /// <summary>
    /// SetButtonActive shows the video hint button only while this is true.
    /// </summary>
    public bool isVideoAvailable { get; set; }

    public delegate void ClickEvent();
    public delegate void EquipStateChange(bool state);

    /// <summary>
    /// Does nothing when the root is unassigned or destroyed, because Unity's bool conversion on an
    /// Object covers both cases.
    /// </summary>
    public override void Show()
    {
        if (!_root)
        {
            return;
        }
        NGUITools.SetActive(_root, true);
    }

    public override void Hide()
    {
        if (!_root)
        {
            return;
        }
        NGUITools.SetActive(_root, false);
    }

    /// <summary>
    /// Raises the event only when there are subscribers, so a click with no listeners is ignored.
    /// </summary>
    public void ReportBtnClick()
    {
        if (OnReportBtnClick != null)
        {
            OnReportBtnClick();
        }
    }

    public void MentorBtnClick()
    {
        if (OnMentorBtnClick != null)
        {
            OnMentorBtnClick();
        }
    }

    public void VideoHintBtnClick()
    {
        if (OnVideoHintBtnClick != null)
        {
            OnVideoHintBtnClick();
        }
    }

    public void ExitBtnClick()
    {
        if (OnExitBtnClick != null)
        {
            OnExitBtnClick();
        }
    }

    /// <summary>
    /// The alpha is chosen from the state before it flips: an unequipped item becomes equipped with
    /// alpha 1, and an equipped one becomes unequipped with alpha 0.3. Listeners receive the new
    /// state.
    /// </summary>
    public void FaceMaskClick() {
        _faceMaskSprite.alpha = !_isFaceMaskEquiped ? 1f : 0.3f;
        _isFaceMaskEquiped = !_isFaceMaskEquiped;

        if (OnFaceMaskStateChange != null) {
            OnFaceMaskStateChange(_isFaceMaskEquiped);
        }
    }

    public void GlovesClick() {
        _glovesSprite.alpha = !_isGlovesEquiped ? 1f : 0.3f;
        _isGlovesEquiped = !_isGlovesEquiped;

        if(OnGlovesStateChange != null) {
            OnGlovesStateChange(_isGlovesEquiped);
        }
    }

    /// <summary>
    /// Turns clicks on or off by toggling the collider on the button's first child, so the button
    /// stays visible and keeps its place in the grid. A HudButton value not listed here only logs
    /// an error.
    /// </summary>
    public void SetButtonEnabled(HudButton hudButton, bool state)
    {
        switch (hudButton)
        {
            case HudButton.Report:
                _reportButton.transform.GetChild(0).GetComponent<Collider>().enabled = state;
                break;
            case HudButton.Gloves:
                _glovesButton.transform.GetChild(0).GetComponent<Collider>().enabled = state;
                break;
            case HudButton.FaceMask:
                _faceMaskButton.transform.GetChild(0).GetComponent<Collider>().enabled = state;
                break;
            case HudButton.Video:
                _videoHintButton.transform.GetChild(0).GetComponent<Collider>().enabled = state;
                break;
            case HudButton.Mentor:
                _mentorButton.transform.GetChild(0).GetComponent<Collider>().enabled = state;
                break;
            default:
                Debug.LogError("Unpredictable Equipment State");
                break;
        }
    }

    /// <summary>
    /// Shows or hides a button, then re-lays out the grids so the remaining buttons close up around
    /// the change.
    /// </summary>
    public void SetButtonActive(HudButton hudButton, bool state)
    {
        switch (hudButton)
        {
            case HudButton.Report:
                _reportButton.SetActive(state);
                break;
            case HudButton.Gloves:
                _glovesButton.SetActive(state);
                break;
            case HudButton.FaceMask:
                _faceMaskButton.SetActive(state);
                break;
            case HudButton.Video:
                // Passing true still hides the video button when isVideoAvailable is false.
                _videoHintButton.SetActive(state && isVideoAvailable);
                break;
            case HudButton.Mentor:
                _mentorButton.SetActive(state);
                break;
            default:
                Debug.LogError("Unpredictable Equipment State");
                break;
        }

        // Both grids are repositioned because the changed button may sit in either one.
        _gridLeft.Reposition();
        _gridRight.Reposition();

        // Scans the children in order and takes the first one whose own active flag is set,
        // skipping hidden buttons.
        Transform firstChildInRightGrid = null;
        for(int i = 0; i < _gridRight.transform.childCount; i++) {
            if(_gridRight.transform.GetChild(i).gameObject.activeSelf) {
                firstChildInRightGrid = _gridRight.transform.GetChild(i);
                break;
            }
        }

        // The divider keeps its y, gets z 0, and is placed 146 units left of that child's local x;
        // for example, a child at x 200 puts it at 54.
        _divider.transform.localPosition = new Vector3(firstChildInRightGrid.localPosition.x - 146, _divider.transform.localPosition.y);
    }
}
