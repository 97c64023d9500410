/*
 * Singleton that owns one reusable 3D pin widget. Create adds the pin prefab as a child of the
 * configured parent and gives it the UI camera from HKGameUIManager and the main camera. Show
 * creates the pin on first use, then passes the target, scale and handler to it.
 */
using Dramevio.Common.Singleton;
using UnityEngine;

namespace Dramevio.UI
{
    public class Pin3D : UnitySingleton<Pin3D>
    {
        [SerializeField]
        private Pin3DWidget _pin;
        [SerializeField]
        private GameObject _pinPref;
        [SerializeField]
        private GameObject _prefParent;

        public Pin3DWidget Create()
        {
            var newPin = NGUITools.AddChild(_prefParent, _pinPref);
            var pin = newPin.GetComponent<Pin3DWidget>();
            pin.UICamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
            pin.GameCamera = Camera.main;

            return pin;
        }

        public void Show(UnityEngine.Transform target, float scale, Pin3DWidget.PinEventHandler clickHandler)
        {
            if (!_pin)
            {
                _pin = Create();
            }

            _pin.Show(target, scale, clickHandler);
        }
        public void Hide()
        {
            _pin.Hide();
        }

        /// <summary>
        /// Shows the existing pin again with its last target; Pin3DWidget.Hide does not clear
        /// OnClick, so the previous handler is still attached.
        /// </summary>
        public void Show()
        {
            _pin.Show();
        }
    }
}
