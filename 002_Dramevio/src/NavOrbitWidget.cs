/*
 * Moves a camera marker between five fixed spots (center, top, bottom, left and right), each given
 * by a serialized Transform, and reports every move. Init must run before the other methods
 * because it builds transDic, and it builds it only when all five transforms are assigned;
 * otherwise Init leaves transDic unset. SetState copies the target's local position onto
 * _cameraImage, records currentOrbit and raises OnOrbitStateChange with null room and area keys.
 * The enable methods switch the colliders on those same transforms, one of them also swapping the
 * button's normal sprite. The StateClick_ handlers each call SetState with one fixed state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This singleton is responsible for orbital movement.
/// All collider trigger is its child, which hold the script called OrbitStateCollider. Please kindly note.  
/// </summary>
public class NavOrbitWidget : UnitySingleton<NavOrbitWidget>
{
    public event EventHandler<OrbitEventArgs> OnOrbitStateChange;

    [SerializeField]
    Transform _bottomTrans;
    [SerializeField]
    Transform _centerTrans;
    [SerializeField]
    Transform _leftTrans;
    [SerializeField]
    Transform _rightTrans;
    [SerializeField]
    Transform _topTrans;

    [SerializeField]
    UISprite _cameraImage;

    [SerializeField]
    GameObject _root;

    public OrbitState currentOrbit;

    public Dictionary<OrbitState, Transform> transDic;

    public IEnumerator Init () {
        if (_centerTrans != null && _topTrans != null && _bottomTrans != null && _leftTrans != null && _rightTrans != null) {
            this.transDic = new Dictionary<OrbitState, Transform>(5) {
                {OrbitState.Center, _centerTrans },
                {OrbitState.Top, _topTrans },
                {OrbitState.Bottom, _bottomTrans },
                {OrbitState.Left, _leftTrans },
                {OrbitState.Right, _rightTrans }
            };
        }

        // The dictionary is built before this first yield, so it is ready as soon as
        // StartCoroutine returns.
        yield return null;
    }

    public void Show ()
    {
        NGUITools.SetActive(_root, true);
    }

    public void Hide ()
    {
        NGUITools.SetActive(_root, false);
    }

    public void SetState (OrbitState orbitState) {

        // Only localPosition is copied, so the marker lands on the target only when both share the
        // same parent space.
        this._cameraImage.transform.localPosition = transDic[orbitState].localPosition;

        //notify the scene which orbit we are in
        currentOrbit = orbitState;
        if (OnOrbitStateChange != null) OnOrbitStateChange(this, new OrbitEventArgs(null, null, orbitState));
    }

    public void SetStateEnable(OrbitState key, bool state, string spriteName) {

        this.transDic[key].GetComponent<Collider>().enabled = state;
        // Each target is expected to carry both a Collider and a UIButton, as the GetComponent
        // results are used without checks.
        this.transDic[key].GetComponent<UIButton>().normalSprite = spriteName;
    }
    public void SetStateEnable(OrbitState key, bool state)
    {

        this.transDic[key].GetComponent<Collider>().enabled = state;
    }

    public void SetEnable(bool state, string spriteName) {
        // Applies the same state and sprite to every entry in transDic, so all five targets change
        // together.
        Dictionary<OrbitState, Transform>.Enumerator e = transDic.GetEnumerator();
        while (e.MoveNext()) {
            this.SetStateEnable(e.Current.Key, state, spriteName);
        }
    }
    public void SetEnable(bool state)
    {
        Dictionary<OrbitState, Transform>.Enumerator e = transDic.GetEnumerator();
        while (e.MoveNext())
        {
            this.SetStateEnable(e.Current.Key, state);
        }
    }

    #region Event
    /// <summary>
    /// Set state to center
    /// </summary>
    public void StateClick_Center () {
        SetState(OrbitState.Center);
    }
    /// <summary>
    /// Set state to top
    /// </summary>
    public void StateClick_Top() {
        SetState(OrbitState.Top);
    }
    /// <summary>
    /// Set state to bottom
    /// </summary>
    public void StateClick_Bottom() {
        SetState(OrbitState.Bottom);
    }
    /// <summary>
    /// Set state to left
    /// </summary>
    public void StateClick_Left() {
        SetState(OrbitState.Left);
    }
    /// <summary>
    /// Set state to right
    /// </summary>
    public void StateClick_Right() {
        SetState(OrbitState.Right);
    }
    #endregion
    public Transform GetOrbitTransform(OrbitState orbit)
    {
        // The dictionary indexer throws KeyNotFoundException for a state that Init did not add.
        return transDic[orbit];
    }
}
