/*
 * Shows a set of keyed 3D objects one at a time in front of an inspection camera, lets the user
 * spin the current one by dragging, and steps between them with prev and next buttons. Initialize
 * takes parallel key, object and info lists and records each object's transform. Show reparents
 * the objects into the camera's grid and normalizes their size, Prev and Next slide the grid with
 * a coroutine, and Clear puts every object back. The current object is tracked by key in
 * _currGOkey, and its index is looked up in the key list on each use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Core;
using Dramevio.GameEntity;
using Dramevio.Quests;
using Dramevio.UI;
using AppNavigationService;
using SA.Common.Animation;
using UnityEngine;

public class InspectItemsWidget : Widget
{
    private const float _SCALE_STANDART = 1f;
    private const string _LAYER_NAME = "InspectItem";

    #region delegates

    public delegate void InspectState(string key);

    #endregion

    #region events

    public event InspectState OnInspectStateChange;
    public event InspectState OnSelectBtnClick;

    #endregion

    #region fields

    [SerializeField]
    private UISprite _answerSprite;

    [SerializeField]
    private UILabel _bodyLabel;

    [SerializeField]
    private Camera _cam;

    [SerializeField]
    private GameObject _canvas;

    [SerializeField]
    private UISprite _nextBtnSprite;

    [SerializeField]
    private UISprite _prevBtnSprite;

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private InspectInfoHolder _infoHolder;

    public Color correctAnswerColor;
    public string correctAnswerSpriteName;
    public Color incorrectAnswerColor;
    public string incorrectAnswerSpriteName;

    public float speed = 1.0f;
    private bool _isGridMoving;
    private IEnumerator _cMove;
    private UIGrid _camGrid;
    private string _currGOkey;
    /// <summary>
    /// These four arrays hold each object's original rotation, scale, parent and world position at
    /// the same index as the object in _gosList, so Clear can restore it.
    /// </summary>
    private Quaternion[] _initialRot;
    private Vector3[] _initilScale;
    private Transform[] _initialParents;
    private Vector3[] _initialPos;
    // the gameobjects that appear in the UI
    private List<GameObject> _gosList = new List<GameObject>();
    /// <summary>
    /// _idsList, _gosList and _infosList are parallel: entry i of each describes the same inspected
    /// item.
    /// </summary>
    private List<string> _idsList = new List<string>();
    private List<string> _infosList = new List<string>();
    private float movingSpeed = 2.75f;

    #endregion

    #region properties

    public string Title
    {
        get { return _titleLabel.text; }
        set { _titleLabel.text = value; }
    }

    public string Body
    {
        get { return _bodyLabel.text; }
        set { _bodyLabel.text = value; }
    }

    #endregion

    #region public methods

    public GameObject GetGameObjectByKey(string key)
    {
        for (var i = 0; i < _idsList.Count; i++)
        {
            if (_idsList[i] == key)
            {
                return _gosList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Linear search by key; returns -1 when the key is absent.
    /// </summary>
    public int GetNumberOfGameObject(string key)
    {
        for (int i = 0; i < _idsList.Count; i++)
        {
            if (_idsList[i] == key)
                return i;
        }

        return -1;
    }

    public void Initialize(List<string> keys, List<GameObject> gos, List<string> infos)
    {
        // Mismatched key and object counts are logged and rejected, leaving the previous lists and
        // state untouched.
        if (keys.Count != gos.Count)
        {
            Debug.LogError("Invalid input parameters");
            return;
        }

        // The caller's lists are kept by reference, not copied, so Clear later empties those same
        // list objects.
        _idsList = keys;
        _gosList = gos;
        _infosList = infos;
        _initialRot = new Quaternion[keys.Count];
        _initilScale = new Vector3[keys.Count];
        _initialParents = new Transform[keys.Count];
        _initialPos = new Vector3[keys.Count];

        for (int i = 0; i < keys.Count; i++)
        {
            _initialPos[i] = gos[i].transform.position;
            _initialParents[i] = gos[i].transform.parent;
            _initialRot[i] = gos[i].transform.rotation;
            _initilScale[i] = gos[i].transform.localScale;
        }

        _currGOkey = keys[0];

        // The info holder is deactivated first because UpdateInfo writes nothing while it is
        // active.
        _infoHolder.gameObject.SetActive(false);
        UpdateInfo(0);
    }

    public override void Show()
    {
        base.Show();
        NGUITools.SetActive(_answerSprite.gameObject, false);
        // The drag handler added here is removed again in Hide.
        _canvas.GetComponent<InspectWidgetCanvas>().OnCnavasDrag += Cnavas_OnDrag;
        UpdateArrows(GetNumberOfGameObject(_currGOkey));
        _camGrid = _cam.GetComponentInChildren<UIGrid>();
        // The grid is offset by -1000 local units per index so the current object is the one in
        // view; for example, index 2 puts the grid at x = -2000.
        _camGrid.transform.localPosition = new Vector3(GetNumberOfGameObject(_currGOkey) * -1000, 0, _camGrid.transform.localPosition.z);

        for (int i = 0; i < _gosList.Count; i++)
        {
            _gosList[i].SetActive(true);
            _gosList[i].GetComponent<GameObjectBehaviour>().objectAsset.SetActive(true);
            // Each object is moved under the grid at zero local offset, switched to the
            // InspectItem layer, and rescaled by SetScale before the grid lays them out.
            _gosList[i].transform.parent = _camGrid.transform;
            _gosList[i].transform.localPosition = Vector3.zero;
            GameObjectUtils.ChangeLayersRecursively(_gosList[i].transform, _LAYER_NAME);
            SetScale(_gosList[i]);
        }
        _camGrid.Reposition();
    }

    private void Cnavas_OnDrag(Vector2 delta)
    {
        // Horizontal drag yaws and vertical drag pitches the current object, and each rotation is
        // multiplied on the left, so it turns about the parent's axes. With speed 1, a drag of 10
        // units in x turns it -5 degrees about Y.
        Transform go = GetGameObjectByKey(_currGOkey).transform;
        go.localRotation = Quaternion.Euler(0, -0.5f * delta.x * speed, 0) * go.localRotation;
        go.localRotation = Quaternion.Euler(0.5f * delta.y * speed, 0, 0) * go.localRotation;
    }

    public override void Hide()
    {
        _canvas.GetComponent<InspectWidgetCanvas>().OnCnavasDrag -= Cnavas_OnDrag;
        NGUITools.SetActive(_answerSprite.gameObject, false);
        NGUITools.SetActive(gameObject, false);
    }

    public void Clear()
    {
        // The parent is restored before the world position and rotation, and local scale comes
        // last, so the scale is relative to the original parent again; null entries are skipped.
        // The layer is set to Default rather than to any recorded layer.
        for (int i = 0; i < _gosList.Count; i++)
        {
            if (_gosList[i] != null)
            {
                _gosList[i].transform.parent = _initialParents[i];
                _gosList[i].transform.position = _initialPos[i];
                _gosList[i].transform.rotation = _initialRot[i];
                _gosList[i].transform.localScale = _initilScale[i];
                GameObjectUtils.ChangeLayersRecursively(_gosList[i].transform, "Default");
                _gosList[i].SetActive(false);
            }
        }

        _idsList.Clear();
        _gosList.Clear();
        _infosList.Clear();
    }

    #region button events

    private void UpdateArrows(int index)
    {
        if (!_prevBtnSprite.enabled)
            _prevBtnSprite.enabled = true;

        if (!_nextBtnSprite.enabled)
            _nextBtnSprite.enabled = true;

        // Both arrows are enabled and then disabled at the ends, so with a single item both are
        // hidden.
        if (index == 0)
        {
            _prevBtnSprite.enabled = false;
        }
        if (index == _idsList.Count - 1)
        {
            _nextBtnSprite.enabled = false;
        }
    }

    private void UpdateInfo(int index)
    {
        // Info text is only replaced while the holder is hidden, and an empty or null info leaves
        // the previous text in place.
        if (_infoHolder.gameObject.activeSelf)
        {
            return;
        }

        if (!string.IsNullOrEmpty(_infosList[index]))
        {
            _infoHolder.Info = _infosList[index];
        }
    }


    public void PrevBtnClick()
    {
        int indx = GetNumberOfGameObject(_currGOkey);
        // The object being left returns to its original world rotation, undoing any drag.
        _gosList[indx].transform.rotation = _initialRot[indx];

        // If a slide is still running it is stopped and the grid is snapped to the current index,
        // so the next slide starts from a settled position.
        if (_isGridMoving)
        {
            StopCoroutine(_cMove);
            _camGrid.transform.localPosition = new Vector3(indx * -1000, _camGrid.transform.localPosition.y,
                _camGrid.transform.localPosition.z);
        }
        // Clamping keeps the index in range: at index 0 it stays 0, but the slide restarts and
        // OnInspectStateChange still fires.
        indx = Mathf.Clamp(indx - 1, 0, _idsList.Count - 1);

        UpdateArrows(indx);

        _currGOkey = _idsList[indx];

        _cMove = CMoveGrid(indx);
        StartCoroutine(_cMove);

        if (OnInspectStateChange != null)
            OnInspectStateChange(_currGOkey);
    }

    public void NextBtnClick()
    {
        int indx = GetNumberOfGameObject(_currGOkey);
        _gosList[indx].transform.rotation = _initialRot[indx];

        if (_isGridMoving)
        {
            StopCoroutine(_cMove);
            _camGrid.transform.localPosition = new Vector3(indx * -1000, _camGrid.transform.localPosition.y,
                                           _camGrid.transform.localPosition.z);
        }
        // Clamped to the last index, so pressing next on the last item keeps it selected and still
        // raises OnInspectStateChange.
        indx = Mathf.Clamp(indx + 1, 0, _idsList.Count - 1);

        UpdateArrows(indx);

        _currGOkey = _idsList[indx];

        _cMove = CMoveGrid(indx);
        StartCoroutine(_cMove);

        if (OnInspectStateChange != null)
            OnInspectStateChange(_currGOkey);
    }

    public void IndicateAnswerCorrect(bool isCorrect)
    {
        // The answer sprite stays visible until Show or Hide deactivates it again.
        NGUITools.SetActive(_answerSprite.gameObject, true);
        if (isCorrect)
        {
            _answerSprite.spriteName = correctAnswerSpriteName;
            _answerSprite.color = correctAnswerColor;
        }
        else
        {
            _answerSprite.spriteName = incorrectAnswerSpriteName;
            _answerSprite.color = incorrectAnswerColor;
        }
    }

    #endregion

    #region private methods

    private IEnumerator CMoveGrid(int index)
    {
        _infoHolder.gameObject.SetActive(false);
        // Each frame the grid moves the fraction movingSpeed * deltaTime of the remaining
        // distance, about 0.046 at 60 fps. It therefore eases in, stops within 0.1 units, and is
        // then snapped exactly to newX.
        int newX = index * -1000;
        _isGridMoving = true;

        while (Mathf.Abs(newX - _camGrid.transform.localPosition.x) > 0.1f)
        {
            _camGrid.transform.localPosition = new Vector3(Mathf.Lerp(_camGrid.transform.localPosition.x, newX, movingSpeed * Time.deltaTime), _camGrid.transform.localPosition.y, _camGrid.transform.localPosition.z);

            // Once within 50 units of the target, the info for the new index is written on every
            // remaining frame of the slide.
            if (Mathf.Abs(newX - _camGrid.transform.localPosition.x) <= 50f)
            {
                UpdateInfo(index);
            }
            yield return new WaitForEndOfFrame();
        }

        _camGrid.transform.localPosition = new Vector3(newX, _camGrid.transform.localPosition.y, _camGrid.transform.localPosition.z);
        _isGridMoving = false;
    }
    #endregion

    #region event handlers
    public void SelectBtnClick()
    {
        _infoHolder.gameObject.SetActive(false);
        // Stopping all coroutines halts any grid slide before the selected key is reported.
        StopAllCoroutines();
        if (OnSelectBtnClick != null)
        {
            OnSelectBtnClick(_currGOkey);
        }
    }
    #endregion

    #endregion

    #region private methods

    private void SetScale(GameObject go)
    {
        // World-space bounds of the child renderers are merged, skipping those with a
        // ParticleSystem; the first renderer seeds the bounds whatever it is.
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        var bounds = renderers.Length > 0 ? renderers[0].bounds : new Bounds();

        foreach (var renderer in renderers)
        {
            if (renderer.GetComponent<ParticleSystem>() == null)
                bounds.Encapsulate(renderer.bounds);
        }
        Vector3 scale = bounds.size;
        // The diagonal of the two largest extents is brought to 1. For a size of (3, 4, 1), the
        // max is 4, the middle is 3 and the diagonal is 5, so the local scale is divided by 5.
        float max = Mathf.Max(new float[] { scale.x, scale.y, scale.z });
        float sum = scale.x + scale.y + scale.z;
        float min_mid = sum - max - Mathf.Min(new float[] { scale.x, scale.y, scale.z });
        max = Mathf.Sqrt(Mathf.Pow(max, 2) + Mathf.Pow(min_mid, 2));
        if (max > 1.0f)
        {
            // Both branches divide the scale by the diagonal, so larger objects shrink and smaller
            // ones grow.
            float scaleSample = max / 1.0f;
            go.transform.localScale = new Vector3(go.transform.localScale.x / scaleSample,
                                                 go.transform.localScale.y / scaleSample,
                                                 go.transform.localScale.z / scaleSample);
        }
        else
        {
            float scaleSample = 1.0f / max;
            go.transform.localScale = new Vector3(go.transform.localScale.x * scaleSample,
                                                 go.transform.localScale.y * scaleSample,
                                                 go.transform.localScale.z * scaleSample);
        }
    }

    public void SetCameraPosition(Vector3 newPos)
    {
        _cam.transform.position = newPos;
    }

    #endregion
}
