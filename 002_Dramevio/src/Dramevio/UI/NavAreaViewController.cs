using System;
using UnityEngine;

namespace Dramevio.UI
{
    public class NavAreaViewController : MonoBehaviour {
        public event EventHandler<OrbitEventArgs> OnAreaBtnClick;

        public string areaKey;
        public UIButton button;
        public UISprite icon;

        /// <summary>
        /// Note: string atlas in this context refers to NGUI UIAtlas component, not strings array
        /// </summary>
        public UIAtlas Atlas {
            get { return icon.atlas; }
            set { icon.atlas = value; }
        }

        /// <summary>
        /// name of icon sprite, its atlas will be set in NavigationWidget
        /// </summary>
        public string IconName {
            get { return icon.spriteName; }
            set { icon.spriteName = value; }
        }

        /// <summary>
        /// Raised with no room key and the Center orbit. NavRoomViewController fills in RoomKey
        /// before passing it on, because an area does not know its room.
        /// </summary>
        public void AreaBtnClick() {
            // raising onclick event
            if (OnAreaBtnClick != null) OnAreaBtnClick(this, new OrbitEventArgs(null, areaKey, OrbitState.Center));
        }
    }
}
