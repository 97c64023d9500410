/*
 * Keeps the area buttons that belong to one room button. It creates them from prefabs inside a
 * grid that is built on first use, tracks them in _areas by key, and tears them down again. Area
 * clicks from each child controller pass through AreaBtn_OnClick, which adds this room's key to
 * the event before raising it onward. The room button raises its own event with the same key.
 * Adding and activating areas also reach into the shared NavigationWidget.INSTANCE: its areasRoot
 * becomes the grid's parent and its currentArea is written. That widget must therefore have run
 * Awake before areas are added or activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.UI
{
	public class RoomViewController : MonoBehaviour
	{
		#region Serialize fields

		[SerializeField]
		private GameObject _areaGridPref;

		[SerializeField]
		private GameObject _areaVcPref;

		[SerializeField]
		private List<AreaViewController> _areas;

		#endregion

		#region Events

		public event EventHandler<TaskEventArgs> OnTaskBtnClick;
		public event EventHandler<OrbitEventArgs> OnAreaBtnClick;
		public event EventHandler<OrbitEventArgs> OnRoomBtnClick;

		#endregion

		#region Fields

		public GameObject areasPanel;
		public Color activeColor;
		public UIButton button;
		public UISprite icon;
		public Color inactiveColor;
		public string roomKey;
		private UIGrid _areasGrid;

		#endregion

		#region Properties

		public string IconName
		{
			get { return icon.spriteName; }
			// A null value is ignored and the old sprite stays. Otherwise the sprite is resized to
			// the atlas entry's width and height before the name is switched.
			set
			{
				if (value == null) return;
				var spriteWidth = icon.atlas.GetSprite(value).width;
				var spriteHeight = icon.atlas.GetSprite(value).height;
				icon.SetDimensions(spriteWidth, spriteHeight);
				icon.spriteName = value;
			}
		}

		public GameObject AreasPanel
		{
			get { return areasPanel; }
			set
			{
				// A null assignment is ignored, so this setter cannot clear the panel;
				// RemoveAllAreas clears the backing fields directly instead. The grid component is
				// cached here so areaGrid stays in step with the panel.
				if (value != null)
				{
					areasPanel = value;
					_areasGrid = areasPanel.GetComponent<UIGrid>();
				}
			}
		}

		public UIGrid areaGrid
		{
			get { return _areasGrid; }
		}

		#endregion

		public AreaViewController GetArea(string key)
		{
			// Returns the first area with a matching key, or null when none matches.
			return _areas.FirstOrDefault(item => item.areaKey == key);
		}

		#region Private methods

		private void AreaBtn_OnClick(object sender, OrbitEventArgs e)
		{
			if (OnAreaBtnClick != null)
			{
				// Child areas only know their own key, so the room key is filled in here before
				// forwarding.
				e.RoomKey = roomKey;
				OnAreaBtnClick(sender, e);
			}
		}

		#endregion

		#region Public methods

		public void RoomBtnClick()
		{
			if (OnRoomBtnClick != null)
			{
				OnRoomBtnClick(this, new OrbitEventArgs(roomKey));
			}
		}

		#region ShowAreaPanel

		public void ShowAreas()
		{
			if (AreasPanel != null)
			{
				NGUITools.SetActive(AreasPanel, true);
			}
			else
			{
				Debug.LogWarning("There is no area panel attached to " + roomKey + " task");
			}
		}

		public void HideAreas()
		{
			if (AreasPanel != null)
			{
				NGUITools.SetActive(AreasPanel, false);
			}
			else
			{
				Debug.LogWarning("There is no area panel attached to " + roomKey + " task");
			}
		}

		#endregion

		#region AddArea

		public AreaViewController AddArea(string key)
		{
			var newAreaInstance = Instantiate(_areaVcPref) as GameObject;
			// The grid is built for the first added area. It is parented under the navigation
			// widget's areas root at zero offset and unit scale, and stored through AreasPanel so
			// the cached UIGrid is set.
			if (areaGrid == null)
			{
				var areasGridGO = Instantiate(_areaGridPref) as GameObject;
				areasGridGO.transform.parent = NavigationWidget.INSTANCE.areasRoot.transform;
				areasGridGO.transform.localPosition = Vector3.zero;
				areasGridGO.transform.localScale = Vector3.one;
				AreasPanel = areasGridGO;
			}
			areaGrid.AddChild(newAreaInstance.transform);

			newAreaInstance.transform.localScale = Vector3.one;
			var areaViewController = newAreaInstance.GetComponent<AreaViewController>();
			areaViewController.areaKey = key;
			areaViewController.OnAreaBtnClick += AreaBtn_OnClick;

			areaViewController.button.tweenTarget = null;
			_areas.Add(areaViewController);
			// Asks the grid to lay out its children again, including the one just added.
			areaGrid.repositionNow = true;

			// Every added area leaves the panel hidden; callers show it with ShowAreas.
			HideAreas();

			return areaViewController;
		}

		public AreaViewController AddArea(string key, string iconName)
		{
			var areaViewController = AddArea(key);
			areaViewController.IconName = iconName;
			return areaViewController;
		}

		#endregion

		#region RemoveArea

		public void RemoveArea(string key)
		{
			var area = GetArea(key);
			if (area == null)
			{
				Debug.LogWarning("Area " + key + " doesn't exists");
				return;
			}
			// Removes the handler attached in AddArea, then destroys the object and drops it from
			// _areas so GetArea no longer finds it.
			area.OnAreaBtnClick -= AreaBtn_OnClick;

			Destroy(area.gameObject);
			_areas.Remove(area);
		}

		public void RemoveAllAreas()
		{
			// Iterates over a copy because RemoveArea removes each item from _areas during the
			// loop, which would otherwise invalidate the enumerator. With the panel and grid
			// fields nulled, the next AddArea builds a fresh grid.
			foreach (var area in _areas.ToList())
			{
				RemoveArea(area.areaKey);
			}
			_areas.Clear();
			Destroy(AreasPanel);
			areasPanel = null;
			_areasGrid = null;
		}

		#endregion

		#region Set States for AreaButton

		public void SetAreaEnable(string key, bool state)
		{
			var area = GetArea(key);
			if (area == null)
			{
				Debug.LogWarning("Area " + key + " doesn't exists");
				return;
			}
			// Disabling the collider stops clicks, and the button state shows the area as disabled
			// or normal.
			area.GetComponent<Collider>().enabled = state;
			area.button.SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}

		public void SetAreaActive(string key, bool state)
		{
			var area = GetArea(key);
			if (area == null)
			{
				Debug.LogWarning("Area " + key + " doesn't exists");
				return;
			}
			if (state)
			{
				// Records the pressed area in the shared navigation state; clearing any area
				// resets that state to empty, whichever area was current.
				NavigationWidget.INSTANCE.currentArea = key;
				area.button.SetState(UIButtonColor.State.Pressed, true);
			}
			else
			{
				NavigationWidget.INSTANCE.currentArea = string.Empty;				
				area.button.SetState(UIButtonColor.State.Normal, true);
			}
			
		}

		public void SetRoomActive(bool active)
		{
			if (active)
				GetComponent<UISprite>().color = activeColor;
			else
				GetComponent<UISprite>().color = inactiveColor;
		}

		#endregion

		#endregion
	}
}
