/*
 * Screen-space pin that tracks a 3D transform through a UIFollowTarget component, shows a label
 * and calls one click handler with itself as sender. Show(target, scale, handler) first places the
 * pin by projecting the target through the game camera into the UI camera and rounding its local
 * position, then leaves further tracking to the follow component. Hide turns tracking off and
 * deactivates the object. Both cameras must be set before that Show, as Pin3D.Create does.
 */
using System.Collections;
using UnityEngine;


public class Pin3DWidget : Widget
{
    public delegate void PinEventHandler(Pin3DWidget sender);

    public PinEventHandler OnClick;

    [SerializeField]
    private UILabel _textLable;
    [SerializeField]
    private UIFollowTarget _uiFollow;

    private Transform _mTrans;

    public string PinKey { get; set; }

    public string Text
    {
        get { return _textLable.text; }
        set { _textLable.text = value; }
    }

    /// <summary>
    /// Found or added on first use, so the target and camera properties work even without a
    /// serialized reference.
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
    public Transform Target { get { return UIFollow.target; } set { UIFollow.target = value; } }
    public Camera UICamera { get { return UIFollow.uiCamera; } set { UIFollow.uiCamera = value; } }
    public Camera GameCamera { get { return UIFollow.gameCamera; } set { UIFollow.gameCamera = value; } }

    private void Awake()
    {
        // Cached here for Show(target, ...), which therefore depends on Awake having run.
        _mTrans = transform;
    }

    public void view_OnClick()
    {
        if (OnClick != null)
            OnClick(this);
    }

    /// <summary>
    /// Following starts at once; an inactive object is activated at once, otherwise activation
    /// happens at the end of the frame.
    /// </summary>
    public override void Show()
    {
        UIFollow.enabled = true;
        if (gameObject.activeInHierarchy)
            StartCoroutine(Activate());
        else
            NGUITools.SetActive(gameObject, true);
    }
    IEnumerator Activate()
    {
        yield return new WaitForEndOfFrame();
        NGUITools.SetActive(gameObject, true);
    }
    public void Show(Transform target, float scale, PinEventHandler clickHandler)
    {
        Target = target;
        // The game camera maps the target to 0–1 viewport coordinates and the UI camera maps those
        // back to world space, which puts the pin over the target on screen.
        Vector3 pos = this.GameCamera.WorldToViewportPoint(target.position);
        transform.position = this.UICamera.ViewportToWorldPoint(pos);

        // Local x and y are floored to whole units and z is set to zero; for example (12.7, -3.2,
        // 5) becomes (12, -4, 0).
        pos = _mTrans.localPosition;
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        pos.z = 0f;
        _mTrans.localPosition = pos;
        _mTrans.localScale = Vector3.one * scale;

        OnClick = clickHandler;
        Show();
    }
    public override void Hide()
    {
        UIFollow.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }
}
