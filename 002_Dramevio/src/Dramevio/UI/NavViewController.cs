/*
 * Builds and tracks room buttons in a UIGrid, and passes on room and area clicks from every room,
 * and room clicks from currActiveRoom, through its own two events. SetRoomActive is the main
 * switch: normally it moves currActiveRoom onto the chosen room, copies its key and icon, hides
 * the room grid and runs CShowAreas. CShowAreas waits for currActiveRoom's position tween, then
 * slides in that room's area panel through the shared UIPlayTween. Deactivating runs CHideAreas,
 * which reverses the slide and brings the rooms back. In AreasDisabledMode only the room's tint
 * and the current room key change. The current room key lives in
 * NavigationWidget.INSTANCE.currentRoom. OnEnable must run before any of this, as it fetches the
 * UIPlayTween and subscribes to currActiveRoom.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Dramevio.UI
{
    public class NavViewController : UnitySingleton<NavViewController>
    {
        public event EventHandler<OrbitEventArgs> OnRoomBtnClick;
        public event EventHandler<OrbitEventArgs> OnAreaBtnClick;

        #region Properties
        // if _areasDisabledMode param is true, then it will lock navigation on current active room
        // and will manage areas inside the completely
        [SerializeField]
        bool _areasDisabledMode;
        public CurrentActiveRoom currActiveRoom;
        public bool AreasDisabledMode {
            get { return _areasDisabledMode; }
            // When the mode flips while a room is current, the grid is shown again and
            // SetRoomActive is applied again, so the view matches the new mode.
            set { if (_areasDisabledMode != value) { _areasDisabledMode = value; if (!string.IsNullOrEmpty(NavigationWidget.INSTANCE.currentRoom)) { ShowRooms(); SetRoomActive(NavigationWidget.INSTANCE.currentRoom, true); } } }
        }
        [SerializeField]
        UIGrid _roomGrid;
        [SerializeField]
        GameObject _roomVcPref; // prefab of NavRoomViewController
        [SerializeField]
        System.Collections.Generic.List<NavRoomViewController> _rooms; // local rooms collection

        UIPlayTween _playTween;
        #endregion

        #region EventHandlers
        void RoomBtn_OnClick (object sender, OrbitEventArgs e) {
            if (OnRoomBtnClick != null) {
                OnRoomBtnClick(sender, e);
            }
        }

        void AreaBtn_OnClick (object sender, OrbitEventArgs e) {
            if (OnAreaBtnClick != null) {
                OnAreaBtnClick(sender, e);
            }
        }
        #endregion

        #region Public Methods
        public Transform GetRoomTransform(string key) {
            // While currActiveRoom is active in the hierarchy its transform is returned for every
            // key; otherwise the key must name a registered room, because GetRoom yields null for
            // an unknown key.
            return (currActiveRoom.gameObject.activeInHierarchy ? currActiveRoom.transform : GetRoom(key).transform);
            
        }

        public Transform GetAreaTransform (string roomKey, string areaKey) {
            // Same choice as GetRoomTransform; when currActiveRoom is inactive both the room key
            // and the area key must exist.
            return (currActiveRoom.gameObject.activeInHierarchy ? currActiveRoom.transform : GetRoom(roomKey).GetArea(areaKey).transform);
        }

        public NavRoomViewController GetRoom(string key) {
            return _rooms.FirstOrDefault(item => item.roomKey == key);
        }

        public void ShowRooms() {
            // rooms panel is an Grid Gameobject that contains RoomViewController objects
            if (NavigationWidget.INSTANCE.roomRoot != null) {
                // The guard tests NavigationWidget's roomRoot, while the object switched on is
                // _roomGrid.
                NGUITools.SetActive(_roomGrid.gameObject, true);
            }
            else Debug.LogWarning("There is no room root panel");
        }

        public void HideRooms () {
            // rooms panel is an Grid Gameobject that contains RoomViewController objects
            if (NavigationWidget.INSTANCE.roomRoot != null) {
                NGUITools.SetActive(_roomGrid.gameObject, false);
            }
            else Debug.LogWarning("There is no room root panel");
        }

        public NavRoomViewController AddRoom (string key) {
            NavRoomViewController vc = GetRoom(key);
            // A duplicate key returns the existing room without instantiating.
            if (null != vc) return vc;

            GameObject roomGO = Instantiate(_roomVcPref);

            _roomGrid.AddChild(roomGO.transform);
            roomGO.transform.localScale = Vector3.one;

            NavRoomViewController roomVC = roomGO.GetComponent<NavRoomViewController>();
            roomVC.roomKey = key;
            // Area clicks travel from the area to the room to this controller, so both events are
            // subscribed here and dropped again in RemoveRoom.
            roomVC.OnAreaBtnClick += AreaBtn_OnClick;
            roomVC.OnRoomBtnClick += RoomBtn_OnClick;
            roomVC.button.tweenTarget = null;
            _rooms.Add(roomVC);

            // reposition room grid
            _roomGrid.repositionNow = true;

            return roomVC;
        }

        public NavRoomViewController AddRoom(string key, UIAtlas atalas, string iconName) {
            NavRoomViewController vc = AddRoom(key);
            vc.Atlas = atalas;
            vc.IconName = iconName;
            return vc;
        }

        public void RemoveRoom(string key) {
            NavRoomViewController viewController = GetRoom(key);
            if (viewController == null) {
                Debug.LogWarning("Room " + key + " doesn't exists");
            }
            else {
                // Destroy is deferred to the end of the frame, so unsubscribing and removing the
                // room afterwards still work on a live object.
                Destroy(viewController.gameObject);
                viewController.OnAreaBtnClick -= AreaBtn_OnClick;
                viewController.OnRoomBtnClick -= RoomBtn_OnClick;
                _rooms.Remove(viewController);
            }
        }

        public void RemoveAllRoom() {
            // Areas are removed first because their grids live under areasRoot, not under the
            // room, and destroying the room alone would leave them behind; the loop runs over a
            // copy because RemoveRoom edits _rooms.
            foreach (NavRoomViewController item in _rooms.ToList()) { item.RemoveAllAreas(); RemoveRoom(item.roomKey); }
            _rooms.Clear();
        }

        public void SetRoomEnable(string key, bool state) {
            NavRoomViewController viewController = GetRoom(key);
            if (viewController == null) { Debug.LogWarning("Room " + key + " doesn't exists"); }
            else {
                viewController.GetComponent<Collider>().enabled = state;
                viewController.button.SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            }
        }

        public void SetRoomActive(string key, bool state) {
            NavRoomViewController viewController = GetRoom(key);
            
            if (viewController == null) { Debug.LogWarning("Room " + key + " doesn't exists"); }
            else { // logical room view management section
                // In this mode currActiveRoom is kept hidden and no area animation runs; only the
                // room's tint and the current key change.
                if (AreasDisabledMode) {
                    NGUITools.SetActive(currActiveRoom.gameObject, false);
                    viewController.SetRoomActive(state);
                    NavigationWidget.INSTANCE.currentRoom = state ? key : string.Empty;
                }
                else if (state) {
                    NavigationWidget.INSTANCE.currentRoom = key;
                    // currActiveRoom is placed exactly over the chosen room, and its TweenPosition
                    // then takes that spot as its start, so it animates away from the clicked
                    // button.
                    currActiveRoom.transform.position = viewController.transform.position;
                    currActiveRoom.GetComponent<TweenPosition>().SetStartToCurrentValue();

                    HideRooms();

                    NGUITools.SetActive(currActiveRoom.gameObject, true);
                    currActiveRoom.roomKey = viewController.roomKey;
                    currActiveRoom.IconName = viewController.IconName;
                    // The collider stays off until CShowAreas finishes, which blocks clicks during
                    // the animation.
                    currActiveRoom.GetComponent<Collider>().enabled = false;
                    StartCoroutine(CShowAreas(viewController, currActiveRoom.tweenPos.duration));
                }
                else {
                    NavigationWidget.INSTANCE.currentRoom = string.Empty;
                    NGUITools.SetActive(currActiveRoom.gameObject, false);
                    StartCoroutine(CHideAreas(viewController));
                }
            }
        }

        IEnumerator CShowAreas(NavRoomViewController room, float waitTime) {
            // A room without areas just waits out currActiveRoom's tween and re-enables its
            // collider.
            if (room.AreasPanel == null) {
                yield return new WaitForSeconds(waitTime);
                currActiveRoom.GetComponent<Collider>().enabled = true;
                yield break;
            }

            NGUITools.SetActive(room.AreasPanel, true);
            _playTween.tweenTarget = room.AreasPanel;
            TweenPosition tp = room.AreasPanel.GetComponent<TweenPosition>();
            // Example: with waitTime 0.5 and an area tween of 0.3 seconds, the panel starts
            // sliding at 0.5 s and the collider comes back at about 0.8 s.
            yield return new WaitForSeconds(waitTime);
            _playTween.Play(true);
            HideRooms();
            yield return new WaitForSeconds(tp.duration);
            currActiveRoom.GetComponent<Collider>().enabled = true;
        }

        IEnumerator CHideAreas(NavRoomViewController room) {
            if (room.AreasPanel == null) {
                ShowRooms();
                yield break;
            }

            // Plays the same area tween in reverse and shows the rooms only after its duration has
            // passed.
            _playTween.tweenTarget = room.AreasPanel;
            _playTween.Play(false);
            yield return new WaitForSeconds(_playTween.tweenTarget.GetComponent<TweenPosition>().duration);
            ShowRooms();
        }
        #endregion

        #region MonoBehaviours
        private void OnEnable () {
            // The coroutines use _playTween, so this component must be on the same object and
            // enabled before SetRoomActive runs.
            _playTween = GetComponent<UIPlayTween>();
            currActiveRoom.OnRoomBtnClick += RoomBtn_OnClick;
        }

        private void OnDisable () {
            currActiveRoom.OnRoomBtnClick -= RoomBtn_OnClick;
        }
        #endregion
    }
}
