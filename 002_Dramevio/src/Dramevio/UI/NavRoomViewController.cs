/*
 * Drives one room button and the grid of area buttons that belongs to it. AddArea creates area
 * controllers from a prefab inside a grid that is built on first use under
 * NavigationWidget.INSTANCE.areasRoot, subscribes to each one's click and keeps it in _areas so
 * GetArea can find it by key. An area click is raised again through this controller's own
 * OnAreaBtnClick, after the room key is written into the event args. A room click raises
 * OnRoomBtnClick with the room key, no area key and OrbitState.Center. RemoveAllAreas destroys
 * every area and then the grid itself, so the next AddArea builds a fresh grid.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Dramevio.UI
{
    public class NavRoomViewController : MonoBehaviour
    {
        public event EventHandler<OrbitEventArgs> OnAreaBtnClick;
        public event EventHandler<OrbitEventArgs> OnRoomBtnClick;

        [SerializeField]
        GameObject _areaGridPref; // prefab of UIGrid with areas
        [SerializeField]
        GameObject _areaVcPref; // prefab of NavAreaViewController
        /// <summary>
        /// Keys are kept unique by AddArea, which returns the existing controller for a key already
        /// present; GetArea returns the first match.
        /// </summary>
        [SerializeField]
        System.Collections.Generic.List<NavAreaViewController> _areas; // local areas collection
        public GameObject areasPanel;
        public Color activeColor;

        public UIButton button;
        public UISprite icon;
        public Color inactiveColor;

        public string roomKey;

        /// <summary>
        /// Cached UIGrid of areasPanel, set only through the AreasPanel setter; null means no grid
        /// exists yet, which is how AddArea decides to instantiate one.
        /// </summary>
        UIGrid _areasGrid;

        /// <summary>
        /// Note: string atlas in this context refers to NGUI UIAtlas component, not strings array
        /// </summary>
        public UIAtlas Atlas
        {
            get { return icon.atlas; }
            set { icon.atlas = value; }
        }

        /// <summary>
        /// name of icon sprite, its atlas will be set in NavigationWidget.cs
        /// </summary>
        public string IconName {
            get { return icon.spriteName; }
            // A null name is ignored, so the current sprite stays.
            set { if(value != null) icon.spriteName = value; }
        }

        public GameObject AreasPanel {
            get { return areasPanel; }
            // Assigning null is ignored, so this setter cannot clear the panel; RemoveAllAreas
            // clears the backing fields directly instead.
            set {
                if (value != null) {
                    this.areasPanel = value;
                    _areasGrid = areasPanel.GetComponent<UIGrid>();
                }
            }
        }

        public UIGrid AreaGrid { get { return _areasGrid; } }

        /// <summary>
        /// Returns null when no area carries the key, which the callers below check before use.
        /// </summary>
        public NavAreaViewController GetArea(string key) {
            return _areas.FirstOrDefault(item => item.areaKey == key);
        }

        void AreaBtn_OnClick (object sender, OrbitEventArgs e) {
            if (OnAreaBtnClick != null) {
                // The room key is written into the same args object the area created, which
                // arrives with a null RoomKey, so listeners receive both keys.
                e.RoomKey = roomKey;
                OnAreaBtnClick(sender, e);
            }
        }

        public void RoomBtnClick () {
            // raising onclick event
            if (OnRoomBtnClick != null) OnRoomBtnClick(this, new OrbitEventArgs(roomKey, null, OrbitState.Center));
        }

        public void ShowAreas() {
            // areas panel is an Grid Gameobject that contains NavAreaViewController objects
            if (AreasPanel != null) {
                NGUITools.SetActive(AreasPanel, true);
            }
            else Debug.LogWarning("There is no area panel attached to " + roomKey + " task");
        }

        public void HideAreas() {
            // areas panel is an Grid Gameobject that contains NavAreaViewController objects
            if (AreasPanel != null) {
                NGUITools.SetActive(AreasPanel, false);
            }
            else Debug.LogWarning("There is no area panel attached to " + roomKey + " task");
        }

        public NavAreaViewController AddArea (string key) {
            NavAreaViewController navArea = GetArea(key);
            // A duplicate key creates nothing and returns the controller already registered.
            if (null != navArea) return navArea;

            GameObject areaGO = Instantiate(_areaVcPref);

            // create area grid if it has not been created
            if (AreaGrid == null) {
                GameObject areaGridGO = Instantiate(_areaGridPref);
                // The grid hangs under the shared areasRoot rather than under this room; position
                // and scale are reset so it sits at that root's origin at unit size.
                areaGridGO.transform.parent = NavigationWidget.INSTANCE.areasRoot.transform;
                areaGridGO.transform.localPosition = Vector3.zero;
                areaGridGO.transform.localScale = Vector3.one;
                AreasPanel = areaGridGO;
            }
            
            AreaGrid.AddChild(areaGO.transform);
            areaGO.transform.localScale = Vector3.one;

            NavAreaViewController areaVC = areaGO.GetComponent<NavAreaViewController>();
            areaVC.areaKey = key;
            areaVC.OnAreaBtnClick += AreaBtn_OnClick;
            areaVC.button.tweenTarget = null;

            // Registering here is what lets GetArea, RemoveArea and RemoveAllAreas reach the new
            // area.
            _areas.Add(areaVC);
            
            // The grid re-lays out its children, and the panel is then hidden, so each new area
            // stays invisible until ShowAreas is called.
            AreaGrid.repositionNow = true;
            HideAreas();
            return areaVC;
        }

        public NavAreaViewController AddArea(string key, UIAtlas atlas, string iconName) {
            NavAreaViewController vc = AddArea(key);
            vc.Atlas = atlas;
            vc.IconName = iconName;
            return vc;
        }

        public void RemoveArea(string key) {
            NavAreaViewController viewController = GetArea(key);
            if (viewController == null) {
                Debug.LogWarning("Area " + key + " doesn't exists");
            }
            else {
                viewController.OnAreaBtnClick -= AreaBtn_OnClick;
                Destroy(viewController.gameObject);
                // Unity's Destroy takes effect at the end of the frame, so the controller can
                // still be removed from the list after it.
                _areas.Remove(viewController);
            }
        }

        public void RemoveAllAreas() {
            // Iterates over a copy because RemoveArea removes items from _areas while the loop
            // runs.
            foreach (NavAreaViewController item in _areas.ToList()) {
                RemoveArea(item.areaKey);
            }
            _areas.Clear();
            // Clearing both fields after destroying the grid lets the next AddArea see a null
            // AreaGrid and create a new one.
            Destroy(AreasPanel);
            areasPanel = null;
            _areasGrid = null;
        }

        public void SetAreaEnable(string key, bool state) {
            NavAreaViewController viewController = GetArea(key);
            if (viewController == null) {
                Debug.LogWarning("Area " + key + " doesn't exists");
            }
            else {
                // Disabling the collider stops clicks, while the button state only changes how the
                // area looks.
                viewController.GetComponent<Collider>().enabled = state;
                viewController.button.SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            }
        }

        public void SetAreaActive(string key, bool state) {
            NavAreaViewController viewController = GetArea(key);
            if(viewController == null) { Debug.LogWarning("Area " + key + " doesn't exists"); }
            else {
                // Deactivating clears the shared currentArea regardless of its value;
                // SetAreaActive("a", false) while currentArea is "b" still empties it.
                if (state) NavigationWidget.INSTANCE.currentArea = key;
                else NavigationWidget.INSTANCE.currentArea = string.Empty;
                viewController.button.SetState(state ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, true);
            }
        }

        public void SetRoomActive(bool active)
        {
            // Tints the UISprite on this room's own object, not the icon sprite.
            GetComponent<UISprite>().color = active ? activeColor : inactiveColor;
        }
    }
}
