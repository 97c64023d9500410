/*
 * Drives an NGUI dialogue panel. A caller opens it with the six-argument Show, passing five
 * callbacks and a colour legend, and then sets the layout through SetState. Each state method sets
 * the same group of elements: the three speaker icons, the mic, the buttons panel, the playback
 * popup, the legend popup and the legend button. This means the most recent SetState call decides
 * what is visible. The Click methods either forward to the stored callbacks or swap the legend
 * popup with the buttons panel. DialogueText, MicVolume and Progress write straight to the label
 * and the sprite fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogueWidget : Widget 
{
    [SerializeField] private UIWidget _buttonsPanel;

    [SerializeField] private GameObject _playbackButton;
    [SerializeField] private GameObject _legendButton;

    [SerializeField] private GameObject _legendItemPrefab;

    [SerializeField] private UIWidget _legendPopup;
    [SerializeField] private UITable _legendTable;

    [SerializeField] private GameObject _mic;

    [SerializeField] private UIWidget _playbackPopup;

    [SerializeField] private UISprite _progressSprite;

    [SerializeField] private GameObject _spkrListenGO;
    [SerializeField] private GameObject _spkrPlaybackGO;
    [SerializeField] private GameObject _spkrSpeakGO;


    [SerializeField] private UILabel _textLabel;

    [SerializeField] private Color _textColor = Color.black;

    [SerializeField] private UISprite _volumeSlider;

    /// <summary>
    /// Stored by the six-argument Show and read only by ShowLegendClick. Once _legendInitialized is
    /// true, a later Show with a different legend does not change the rows already built.
    /// </summary>
    private KeyValuePair<Color, string>[] _colorLegend;
    private bool _legendInitialized;

    private Action _micAction;

    private Action _playbackAction;
    private Action _retryAction;
    private Action _stopPlaybackAction;

    private Action _submitAction;

    /// <summary>
    /// Gap in local units between the edge of the printed text and the playback button.
    /// SetChooseActionState uses it when placing the button.
    /// </summary>
    private const float _PLAYBACK_BUTTON_OFFSET = 35;

    /// <summary>
    /// Gap in local units between the other edge of the printed text and the legend button.
    /// </summary>
    private const float _LEGEND_BUTTON_OFFSET = 25;

    public string DialogueText
    {
        get
        {
            return _textLabel.processedText;
        }

        set
        {
            // Any "[" in the value is taken to mean NGUI colour markup is already present. That
            // text is assigned as is, with no colour wrap and no typewriter restart.
            if (!value.Contains("["))
            {

                // Each colour channel runs from 0 to 1 and is scaled to 0–255, then printed as two
                // hex digits. With the default black, "Hi" becomes "[000000]Hi[-]".
                string hex = string.Format("{0:X2}{1:X2}{2:X2}", (int)(_textColor.r * 255f), (int)(_textColor.g * 255f), (int)(_textColor.b * 255f));

                _textLabel.text = "[" + hex + "]" + value + "[-]";
                // Turning the TypewriterEffect component off and then on runs its enable callback
                // again, which restarts the typing reveal for the new text.
                _textLabel.GetComponent<TypewriterEffect>().enabled = false;
                _textLabel.GetComponent<TypewriterEffect>().enabled = true;
            }
            else
            {
                _textLabel.text = value;
            }
        }
    }

    public float MicVolume
    {
        get
        {
            return _volumeSlider.fillAmount;
        }

        set
        {
            // The caller supplies the level as a sprite fill fraction; no scaling happens here.
            _volumeSlider.fillAmount = value;

        }
    }

    public float Progress
    {
        get
        {
            return _progressSprite.fillAmount;
        }

        set
        {
            _progressSprite.fillAmount = value;
        }
    }

    public override void Show()
    {
        NGUITools.SetActive(gameObject, true);
    }

    /// <summary>
    /// Callbacks may be null, because each Click method skips a null one. The legend is only stored
    /// here; its rows are built on the first ShowLegendClick.
    /// </summary>
    public void Show(Action micCallback, Action submitCallback, Action playbackCallback, Action retryCallback, Action stopPlaybackCallback, KeyValuePair<Color,string>[] colorLegend)
    {
        Show();

        _micAction = micCallback;
        _submitAction = submitCallback;
        _playbackAction = playbackCallback;
        _retryAction = retryCallback;
        _stopPlaybackAction = stopPlaybackCallback;

        _colorLegend = colorLegend;
    }

    /// <summary>
    /// An unrecognised enum value is only logged, so the current layout is left as it was.
    /// </summary>
    public void SetState(DialogueState state)
    {
        switch (state)
        {
            case DialogueState.Listen:
                SetListenState();
                break;

            case DialogueState.Speak:
                SetSpeakState();
                break;

            case DialogueState.Idle:
                SetIdleState();
                break;

            case DialogueState.ChooseAction:
                SetChooseActionState();
                break;

            case DialogueState.Playback:
                SetPlaybackState();
                break;

            default:
                Debug.Log("Unknown state");

                break;
        }
    }

    private void SetListenState()
    {
        NGUITools.SetActive(_spkrListenGO, true);
        NGUITools.SetActive(_spkrSpeakGO, false);
        NGUITools.SetActive(_spkrPlaybackGO, false);

        NGUITools.SetActive(_mic, false);

        NGUITools.SetActive(_buttonsPanel.gameObject, false);
        NGUITools.SetActive(_playbackPopup.gameObject, false);
        NGUITools.SetActive(_legendPopup.gameObject, false);

        NGUITools.SetActive(_legendButton, false);
    }

    private void SetSpeakState()
    {
        NGUITools.SetActive(_spkrListenGO, false);
        NGUITools.SetActive(_spkrSpeakGO, true);
        NGUITools.SetActive(_spkrPlaybackGO, false);

        NGUITools.SetActive(_mic, true);

        // This state is the only one that checks these three panels before toggling them. The
        // other states dereference the panels directly.
        if (_buttonsPanel)
        {
            NGUITools.SetActive(_buttonsPanel.gameObject, false);
        }

        if (_playbackPopup)
        {
            NGUITools.SetActive(_playbackPopup.gameObject, false);
        }

        if (_legendPopup)
        {
            NGUITools.SetActive(_legendPopup.gameObject, false);
        }

        NGUITools.SetActive(_legendButton, false);
    }

    private void SetIdleState()
    {
        NGUITools.SetActive(_spkrListenGO, false);
        NGUITools.SetActive(_spkrSpeakGO, false);
        NGUITools.SetActive(_spkrPlaybackGO, false);

        NGUITools.SetActive(_mic, false);

        NGUITools.SetActive(_buttonsPanel.gameObject, false);
        NGUITools.SetActive(_playbackPopup.gameObject, false);
        NGUITools.SetActive(_legendPopup.gameObject, false);

        NGUITools.SetActive(_legendButton, false);
    }

    private void SetPlaybackState()
    {
        NGUITools.SetActive(_spkrListenGO, false);
        NGUITools.SetActive(_spkrSpeakGO, false);
        NGUITools.SetActive(_spkrPlaybackGO, true);

        NGUITools.SetActive(_mic, false);

        NGUITools.SetActive(_buttonsPanel.gameObject, true);
        NGUITools.SetActive(_playbackPopup.gameObject, true);
        NGUITools.SetActive(_legendPopup.gameObject, false);

        NGUITools.SetActive(_legendButton, false);
        // The lookup runs after the panel is activated, because GetComponentsInChildren skips
        // inactive children by default. In Playback the buttons are visible but disabled and drawn
        // in their Disabled colour.
        UIButton[] buttons = _buttonsPanel.GetComponentsInChildren<UIButton>();

        foreach (UIButton btn in buttons)
        {
            btn.enabled = false;
            btn.SetState(UIButtonColor.State.Disabled, false);
        }
    }

    private void SetChooseActionState()
    {
        NGUITools.SetActive(_spkrListenGO, false);
        NGUITools.SetActive(_spkrSpeakGO, false);
        NGUITools.SetActive(_spkrPlaybackGO, false);

        NGUITools.SetActive(_mic, false);

        NGUITools.SetActive(_buttonsPanel.gameObject, true);
        NGUITools.SetActive(_playbackPopup.gameObject, false);
        NGUITools.SetActive(_legendPopup.gameObject, false);
        NGUITools.SetActive(_legendButton,true);

        _legendButton.GetComponent<UIWidget>().enabled = true;

        // The panel was activated just above, so the lookup finds its buttons. Here they are
        // enabled and reset to Normal.
        UIButton[] buttons = _buttonsPanel.GetComponentsInChildren<UIButton>();

        foreach (UIButton btn in buttons)
        {
            btn.enabled = true;
            btn.SetState(UIButtonColor.State.Normal, false);
        }

        // The buttons are placed symmetrically around the origin according to the printed width of
        // the text. For a width of 200, the playback button goes to x = 135 and the legend button
        // to x = −125. Only the legend button keeps its current y.
        float textLen = _textLabel.printedSize.x;

        float playbackOffset = textLen / 2 + _PLAYBACK_BUTTON_OFFSET;

        _playbackButton.transform.localPosition = new Vector3(playbackOffset, 0);

        float legendOffset = -textLen / 2 - _LEGEND_BUTTON_OFFSET;

        _legendButton.transform.localPosition = new Vector3(legendOffset, _legendButton.transform.localPosition.y);


    }

    /// <summary>
    /// Each Click method calls its stored callback. Before the six-argument Show, all callbacks are
    /// null and clicks do nothing.
    /// </summary>
    public void MicClick()
    {
        if (_micAction != null)
        {
            _micAction();
        }
    }

    public void SubmitClick()
    {
        if (_submitAction != null)
        {
            _submitAction();
        }
    }

    public void PlaybackClick()
    {
        if (_playbackAction != null)
        {
            _playbackAction();
        }
    }

    public void RetryClick()
    {
        if (_retryAction != null)
        {
            _retryAction();
        }
    }

    public void StopPlaybackClick()
    {
        if (_stopPlaybackAction != null)
        {
            _stopPlaybackAction();
        }
    }

    /// <summary>
    /// Undoes ShowLegendClick by bringing back the legend button and the buttons panel. The enabled
    /// state of the buttons is left untouched.
    /// </summary>
    public void CloseLegendClick()
    {
        NGUITools.SetActive(_legendPopup.gameObject, false);
        NGUITools.SetActive(_legendButton, true);
        NGUITools.SetActive(_buttonsPanel.gameObject, true);
    }

    public void ShowLegendClick()
    {

        NGUITools.SetActive(_legendPopup.gameObject, true);

        // The rows are built only on the first open. This requires _colorLegend to have been set
        // by the six-argument Show, because iterating a null array throws.
        if (!_legendInitialized)
        {
            foreach (KeyValuePair<Color, string> item in _colorLegend)
            {
                GameObject widget = (GameObject)Instantiate(_legendItemPrefab);
                widget.transform.parent = _legendTable.gameObject.transform;
                // Assigning the parent keeps the world transform, so the table's local scale is
                // copied onto the new row afterwards.
                widget.transform.localScale = _legendTable.gameObject.transform.localScale;
                widget.GetComponent<ColorLegendItem>().Color = item.Key;
                widget.GetComponent<ColorLegendItem>().Label = item.Value;
                // Adding the row to the table's children list lets Reposition lay it out with the
                // others.
                _legendTable.children.Add(widget.transform);
            }

            _legendTable.Reposition();

            // Nothing in this class clears the flag, so the rows are never rebuilt.
            _legendInitialized = true;
        }

        NGUITools.SetActive(_legendButton, false);
        NGUITools.SetActive(_buttonsPanel.gameObject, false);
    }

    public override void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

}
