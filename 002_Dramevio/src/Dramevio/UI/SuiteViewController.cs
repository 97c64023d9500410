/*
 * Builds and manages a grid of room buttons from a prefab, and re-raises each room's task, area
 * and room clicks through this singleton's own events. Selecting a room (SetRoomActive) follows
 * one of two paths. When areas are disabled, the room simply toggles itself. Otherwise a shared
 * currActiveRoom overlay is moved onto the room, the grid is hidden, and a coroutine plays the
 * room's areas panel in through the UIPlayTween found in OnEnable.
 * NavigationWidget.INSTANCE.currentRoom holds the selected key, and the AreasDisabledMode setter
 * reads it back to reapply the selection under the new mode.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace Dramevio.UI
{
	public class SuiteViewController : UnitySingleton<SuiteViewController>
	{
		#region events
		public event EventHandler<OrbitEventArgs> OnRoomBtnClick;
		public event EventHandler<OrbitEventArgs> OnAreaBtnClick;
		public event EventHandler<TaskEventArgs> OnTaskBtnClick;
		#endregion

		#region fields
		[SerializeField] private bool _areasDisabledMode = false;
		[SerializeField] private UIGrid _roomGrid;
		[SerializeField] private GameObject _roomVcPref;

		[SerializeField] private List<RoomViewController> _rooms;

		public CurrentActiveRoom currActiveRoom;

		private UIPlayTween _playTween;
		#endregion

		#region properties
		public bool AreasDisabledMode 
		{
			get { return _areasDisabledMode; }
			set
			{
				// Only a real change reapplies the current room, so the grid is not re-shown on
				// every assignment.
				if(_areasDisabledMode != value)
				{
					_areasDisabledMode = value;

					if(!string.IsNullOrEmpty(NavigationWidget.INSTANCE.currentRoom))
					{
						ShowRooms();
						SetRoomActive(NavigationWidget.INSTANCE.currentRoom, true);
					}
				}
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// Returns null for an unknown key; the remove, enable and activate methods log a warning
		/// and stop in that case.
		/// </summary>
		public RoomViewController GetRoom(string key)	
		{
			return _rooms.FirstOrDefault(item => item.roomKey == key);
		}
		#endregion
		
		#region event handlers
		private void TaskBtn_OnClick(object sender, TaskEventArgs e)
		{
			if(OnTaskBtnClick != null)
				OnTaskBtnClick(sender, e);
		}

		private void AreaBtn_OnClick(object sender, OrbitEventArgs e)
		{
			if(OnAreaBtnClick != null)
				OnAreaBtnClick(sender, e);
		}

		private void RoomBtn_OnClick(object sender, OrbitEventArgs e)
		{
			if(OnRoomBtnClick != null)
				OnRoomBtnClick(sender, e);
		}
		#endregion

		#region public methods
		public void ShowRooms()
		{
			if(NavigationWidget.INSTANCE.roomRoot != null)
			{
				NGUITools.SetActive(_roomGrid.gameObject, true);
			}
			else
			{
				Debug.LogWarning("There is no room root panel");
			}
		}

		public void HideRooms()
		{
			if(NavigationWidget.INSTANCE.roomRoot != null)
			{
				NGUITools.SetActive(_roomGrid.gameObject, false);
			}
			else
			{
				Debug.LogWarning("There is no room root panel");
			}
		}

		public RoomViewController AddRoom(string key)
		{
			// Each room gets its click events wired to the forwarding handlers, so listeners only
			// need to subscribe here and not to every room.
			GameObject newVC = Instantiate(_roomVcPref);
			_roomGrid.AddChild(newVC.transform);
			newVC.transform.localScale = Vector3.one;
			RoomViewController vc = newVC.GetComponent<RoomViewController>();
			vc.roomKey = key;
			vc.OnTaskBtnClick += TaskBtn_OnClick;
			vc.OnAreaBtnClick += AreaBtn_OnClick;
			vc.OnRoomBtnClick += RoomBtn_OnClick;

			vc.button.tweenTarget = null;

			_rooms.Add(vc);

			// Asks the grid to lay out its children again on its next update so the new cell takes
			// its place.
			_roomGrid.repositionNow = true;

			return vc;
		}

		public RoomViewController AddRoom(string key, string iconName)
		{
			RoomViewController vc = AddRoom(key);
			vc.IconName = iconName;

			return vc;
		}

		public void RemoveRoom(string key)
		{
			RoomViewController vc = GetRoom(key);

			if(vc == null)
			{
				Debug.LogWarning("Room " + key + " doesn't exists");
				return;
			}

			// Unity's Destroy takes effect at the end of the frame, so the handlers can still be
			// detached from the live component afterwards.
			Destroy(vc.gameObject);
			vc.OnTaskBtnClick -= TaskBtn_OnClick;
			vc.OnAreaBtnClick -= AreaBtn_OnClick;
			vc.OnRoomBtnClick -= RoomBtn_OnClick;

			_rooms.Remove(vc);
		}

		public void RemoveAllRoom()
		{
			// Iterates over a copy because RemoveRoom removes entries from _rooms during the loop.
			foreach (var vc in _rooms.ToList()) 
			{
				vc.RemoveAllAreas();
				RemoveRoom(vc.roomKey);
			}

			_rooms.Clear();
		}

		public void SetRoomEnable(string key, bool state)
		{
			RoomViewController vc = GetRoom(key);
			if(vc == null)
			{
				Debug.LogWarning("Room " + key + " doesn't exists");
				return;
			}

			// Disabling the collider blocks clicks, while the button state changes only how the
			// room looks.
			vc.GetComponent<Collider>().enabled = state;
			vc.button.SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
		}

		public void SetRoomActive(string key, bool state)
		{
			RoomViewController vc = GetRoom(key);
			
			if(vc == null)
			{
				Debug.LogWarning("Room " + key + " doesn't exists");
				return;
			}
			
			if(AreasDisabledMode)
			{
				// In this mode the overlay is never used: it is hidden, and the room shows its own
				// active state.
				NGUITools.SetActive(currActiveRoom.gameObject, false);
				vc.SetRoomActive(state);
				NavigationWidget.INSTANCE.currentRoom = !state ? string.Empty : key;
			}
			else if(state)
			{
				NavigationWidget.INSTANCE.currentRoom = key;

				// The overlay starts its tween from the room's current position, so it appears to
				// lift out of the grid cell.
				currActiveRoom.transform.position = vc.transform.position;
				currActiveRoom.GetComponent<TweenPosition>().SetStartToCurrentValue();

				HideRooms();

				NGUITools.SetActive(currActiveRoom.gameObject, true);
				currActiveRoom.roomKey = vc.roomKey;
				currActiveRoom.IconName = vc.IconName;
				// The overlay stays unclickable until CShowAreas re-enables it after the tweens,
				// which keeps a second click from interrupting the animation.
				currActiveRoom.GetComponent<Collider>().enabled = false;

                StartCoroutine(CShowAreas(vc, currActiveRoom.tweenPos.duration));
                
			}
			else
			{
				NavigationWidget.INSTANCE.currentRoom = string.Empty;

				NGUITools.SetActive(currActiveRoom.gameObject, false);

                StartCoroutine(CHideAreas(vc));
			}
		}

        /// <summary>
        /// With no areas panel, it waits only for the overlay tween. Otherwise it waits for that
        /// tween, plays the panel forward, then waits for the panel's own tween before re-enabling
        /// the overlay collider.
        /// </summary>
        private System.Collections.IEnumerator CShowAreas(RoomViewController room, float waitTime)
        {
            if(room.AreasPanel == null)
            {
                yield return new WaitForSeconds(waitTime);
                currActiveRoom.GetComponent<Collider>().enabled = true;
                yield break;
            }

            NGUITools.SetActive(room.AreasPanel, true);
            _playTween.tweenTarget = room.AreasPanel;
            TweenPosition tp = room.AreasPanel.GetComponent<TweenPosition>();
            

            //waiting for room info panel will show
            yield return new WaitForSeconds(waitTime);

            //then show current room info panel
            _playTween.Play(true);

            //then hide other rooms
            HideRooms();

            //and wait for areas panel tween end
            yield return new WaitForSeconds(tp.duration);

            //activate current room info panel
            currActiveRoom.GetComponent<Collider>().enabled = true;


        }

        /// <summary>
        /// Plays the areas panel backward and re-shows the grid only once that tween's duration has
        /// passed. With no panel, the grid returns at once.
        /// </summary>
        private System.Collections.IEnumerator CHideAreas(RoomViewController room)
        {
            if(room.AreasPanel == null)
            {
                ShowRooms();
                yield break;
            }

            _playTween.tweenTarget = room.AreasPanel;
            TweenPosition tp = room.AreasPanel.GetComponent<TweenPosition>();
            //hide areas panel
            _playTween.Play(false);

            //waiting for areas panel hide
            yield return new WaitForSeconds(tp.duration);

            //show other rooms
            ShowRooms();
        }
		# endregion

		private void OnEnable()
		{
			// CShowAreas and CHideAreas depend on _playTween, so this component must sit on the
			// same GameObject as a UIPlayTween.
			_playTween = GetComponent<UIPlayTween>();
			currActiveRoom.OnRoomBtnClick += RoomBtn_OnClick;
		}

		private void OnDisable()
		{
			currActiveRoom.OnRoomBtnClick -= RoomBtn_OnClick;
		}
	}
}
