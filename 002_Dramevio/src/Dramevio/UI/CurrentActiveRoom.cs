/*
 * Room button view that works like the category button: two serialized sprites back the icon and
 * background properties, and a click raises OnRoomBtnClick with this component as sender and event
 * args built from roomKey, null and OrbitState.Center.
 */
using System;
using UnityEngine;

namespace Dramevio.UI
{
    public class CurrentActiveRoom : MonoBehaviour
    {
        [SerializeField]
        private UISprite _background;
        [SerializeField]
        private UISprite _icon;

        public event EventHandler<OrbitEventArgs> OnRoomBtnClick;

        public string roomKey;

        public TweenPosition tweenPos;

        public UIAtlas Atlas { get { return _icon.atlas; } set { _icon.atlas = value; } }
        public string IconName { get { return _icon.spriteName; } set { _icon.spriteName = value; } }
        public Color BackgroundColor { get { return _background.color; } set { _background.color = value; } }

        public void RoomBtnClick()
        {
            if (OnRoomBtnClick != null)
                OnRoomBtnClick(this, new OrbitEventArgs(roomKey, null, OrbitState.Center));
        }
    }
}
