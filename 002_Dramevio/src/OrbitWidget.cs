/*
 * Orbit selector that moves a camera marker between five anchor transforms and reports the chosen
 * OrbitState. Init maps each state except Unknown to its anchor. SetState, the enable methods and
 * the five click handlers all read that map, so Init must have run with all five anchors assigned
 * before any of them is called. SetState raises OnOrbitStateChange with null room and area keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dramevio.Common.Logger;
using UnityEngine;
using LogType = Dramevio.Common.Logger.LogType;

public enum OrbitState
{
	Unknown,
	Top,
	Bottom,
	Left,
	Right,
	Center,
}

public class OrbitWidget : UnitySingleton<OrbitWidget>
{
	[SerializeField]
	private Transform _bottomTrans;

	[SerializeField]
	private Transform _centerTrans;

	[SerializeField]
	private Transform _leftTrans;

	[SerializeField]
	private Transform _rightTrans;

	[SerializeField]
	private Transform _topTrans;

	public OrbitState currentOrbit;

	[SerializeField]
	private UISprite _cameraImage;

	[SerializeField]
	private GameObject _root;

    public Dictionary<OrbitState, Transform> transDic;

	#region EVENTS

	public event EventHandler<OrbitEventArgs> OnOrbitStateChange;

	#endregion

	public IEnumerator Init()
	{
		// The map is built only when every anchor is assigned; otherwise transDic keeps its
		// previous value.
		if (_centerTrans != null && _topTrans != null && _bottomTrans != null && _leftTrans != null && _rightTrans != null)
			transDic = new Dictionary<OrbitState, Transform>(5)
			{
				{OrbitState.Center, _centerTrans},
				{OrbitState.Top, _topTrans},
				{OrbitState.Bottom, _bottomTrans},
				{OrbitState.Left, _leftTrans},
				{OrbitState.Right, _rightTrans},
			};
		// Yields once so callers can run Init as a coroutine; the map is ready before that yield.
		yield return null;
	}

	public void Show()
	{
		NGUITools.SetActive(_root, true);
	}

	public void Hide()
	{
		NGUITools.SetActive(_root, false);
	}

	#region STATE METHODS

	public void SetState(OrbitState orbitState)
	{
		// Only the local position is copied, so the marker lands on the anchor when both sit under
		// the same parent.
		_cameraImage.transform.localPosition = transDic[orbitState].localPosition;
		currentOrbit = orbitState;
		if (OnOrbitStateChange != null) OnOrbitStateChange(this, new OrbitEventArgs(null, null, orbitState));
	}

	public void SetStateEnable(OrbitState key, bool state, string spriteName)
	{
		transDic[key].GetComponent<Collider>().enabled = state;
		// The state flag only drives the collider; the sprite is applied either way.
		transDic[key].GetComponent<UIButton>().normalSprite = spriteName;
	}

	public void SetStateEnable(OrbitState key, bool state)
	{
		transDic[key].GetComponent<Collider>().enabled = state;
	}

	public void SetEnable(bool state, string spriteName)
	{
		foreach (var item in transDic)
		{
			SetStateEnable(item.Key, state, spriteName);
		}
	}

	public void SetEnable(bool state)
	{
		foreach (var item in transDic)
		{
			SetStateEnable(item.Key, state);
		}
	}

	#endregion

	#region PUBLIC METHODS	

	public void StateClick_Center()
	{
		SetState(OrbitState.Center);
	}

	public void StateClick_Top()
	{
		SetState(OrbitState.Top);
	}

	public void StateClick_Bottom()
	{
		SetState(OrbitState.Bottom);
	}

	public void StateClick_Left()
	{
		SetState(OrbitState.Left);
	}

	public void StateClick_Right()
	{
		SetState(OrbitState.Right);
	}

	#endregion
}
