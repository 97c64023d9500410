/*
 * A clickable area entry: it keeps an area key and exposes its icon's sprite name, and a click on
 * it raises OnAreaBtnClick with that key and OrbitState.Center.
 */
using System;
using UnityEngine;

namespace Dramevio.UI
{
    public class AreaViewController : MonoBehaviour
    {
        public event EventHandler<OrbitEventArgs> OnAreaBtnClick;

        public string areaKey;
        public UIButton button;
        public UISprite icon;

        public string IconName
        {
            get
            {
                return icon.spriteName;
            }
            set
            {
                icon.spriteName = value;
            }
        }

        public void AreaBtnClick()
        {
            if (OnAreaBtnClick != null)
            {
                // OrbitEventArgs gets null as its first argument, with the area key and Center as
                // the others.
                OnAreaBtnClick(this, new OrbitEventArgs(null, areaKey, OrbitState.Center));
            }
        }
    }

}
