/*
 * Manages a pop-up with five anchor transforms and a camera image. Init must run first, because it
 * builds the state-to-anchor map that every later lookup uses. A click handler or a direct
 * SetOrbitState call moves the camera image onto the chosen anchor, records the state and raises
 * OnOrbitStateChange. SetOrbitEnable toggles clicking and swaps the sprite on every anchor.
 */
using Dramevio.UI;
using Dramevio.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI
{
public class OrbitPopUp : UnitySingleton<OrbitPopUp>
{
	public event EventHandler<OrbitEventArgs> OnOrbitStateChange;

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

	[SerializeField]
	private UISprite _background;

	[SerializeField]
	private UISprite _cameraImage;

	[SerializeField]
	private GameObject _root;

	public OrbitState currentOrbit;

	public Dictionary<OrbitState, Transform> transDic;

	public IEnumerator Init()
	{
		// The map is built only when all five anchors are assigned. If any one is missing,
		// transDic keeps its earlier value (null at first), and SetOrbitState or SetOrbitEnable
		// will then throw.
		if (_centerTrans != null && _topTrans != null && _bottomTrans != null && _leftTrans != null && _rightTrans != null)
		{
			this.transDic = new Dictionary<OrbitState, Transform>(5)
			{
				{
					OrbitState.Center,
					this._centerTrans
				},
				{
					OrbitState.Top,
					this._topTrans
				},
				{
					OrbitState.Bottom,
					this._bottomTrans
				},
				{
					OrbitState.Left,
					this._leftTrans
				},
				{
					OrbitState.Right,
					this._rightTrans
				}
			};
		}
		yield return null;
	}

	public void SetBackgroundSprite(string spriteName)
	{
		this._background.spriteName = spriteName;
	}

	public void SetCameraSprite(string spriteName)
	{
		this._cameraImage.spriteName = spriteName;
	}

	public void Show()
	{
		bool noRoot = !this._root;
		if (!noRoot)
		{
			NGUITools.SetActive(this._root, true);
		}
	}

	public void Hide()
	{
		bool noRoot = !this._root;
		if (!noRoot)
		{
			NGUITools.SetActive(this._root, false);
		}
	}

	public void SetOrbitState(OrbitState orbitState)
	{
		// Copies the anchor's localPosition, so the image lines up with the anchor only when both
		// sit in the same parent space. A state missing from the map throws KeyNotFoundException.
		this._cameraImage.transform.localPosition = this.transDic[orbitState].localPosition;
		this.currentOrbit = orbitState;
		bool hasListeners = this.OnOrbitStateChange != null;
		if (hasListeners)
		{
			// The event arguments carry two nulls and the new state; listeners should read only
			// the state.
			this.OnOrbitStateChange(this, new OrbitEventArgs(null, null, orbitState));
		}
	}

	/// <summary>
	/// Each anchor object needs both a Collider and a UIButton. Disabling the collider stops
	/// clicks, and normalSprite sets the sprite the button shows at rest.
	/// </summary>
	public void SetOrbitStateEnable(OrbitState key, bool state, string spriteName)
	{
		this.transDic[key].GetComponent<Collider>().enabled = state;
		this.transDic[key].GetComponent<UIButton>().normalSprite = spriteName;
	}

	public void SetOrbitEnable(bool state, string spriteName)
	{
        // Goes through every key in the map. Changing components does not alter the dictionary, so
        // enumerating while doing so is fine.
        Dictionary<OrbitState, Transform>.Enumerator enumerator = this.transDic.GetEnumerator();
		while (enumerator.MoveNext())
		{
			this.SetOrbitStateEnable(enumerator.Current.Key, state, spriteName);
		}
	}

	public void StateClick_Center()
	{
		this.SetOrbitState(OrbitState.Center);
	}

	public void StateClick_Top()
	{
		this.SetOrbitState(OrbitState.Top);
	}

	public void StateClick_Bottom()
	{
		this.SetOrbitState(OrbitState.Bottom);
	}

	public void StateClick_Left()
	{
		this.SetOrbitState(OrbitState.Left);
	}

	public void StateClick_Right()
	{
		this.SetOrbitState(OrbitState.Right);
	}
}
}
