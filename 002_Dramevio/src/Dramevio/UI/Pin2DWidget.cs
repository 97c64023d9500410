/*
 * Singleton that manages one reusable 2D pin. Show instantiates the pin prefab when no pin is
 * assigned, then sets the pin's text, world position and click callback and activates it. Hide
 * clears the callback and deactivates the pin.
 */
using System;
using Dramevio.Common.Singleton;
using UnityEngine;

namespace Dramevio.UI
{
    public class Pin2DWidget : UnitySingleton<Pin2DWidget>
    {
        [SerializeField]
        private Pin2DController _pin;
        [SerializeField]
        private GameObject _pinPref;

        public Pin2DController ShowInstance()
        {
            // Instantiated without a parent, so the new pin starts at the scene root.
            var newPin = GameObject.Instantiate(_pinPref);
            return newPin.GetComponent<Pin2DController>();
        }

        /// <summary>
        /// Sets the pin's text and position, replaces its click handler and activates it.
        /// </summary>
        public void Show(string text, Vector3 worldPos, Action clickHandler)
        {
            if (!_pin)
            {
                _pin = ShowInstance();
            }

            _pin.Text = text;
            _pin.transform.position = worldPos;
            // Plain assignment rather than +=, so only the latest handler runs.
            _pin.OnClick = clickHandler;
            NGUITools.SetActive(_pin.gameObject, true);
        }

        public void Hide()
        {
            _pin.OnClick = null;
            NGUITools.SetActive(_pin.gameObject, false);
        }
    }
}
