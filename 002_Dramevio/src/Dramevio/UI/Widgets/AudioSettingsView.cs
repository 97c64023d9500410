/*
 * Wraps one audio row of the settings panel, made of a toggle icon and a volume slider. UI
 * callbacks come in through ControlBtnClick and SliderValueChange and are raised again as events,
 * while the owner pushes state back through SetActive and SliderValue.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class AudioSettingsView : MonoBehaviour
    {
        [SerializeField] private UISlider _slider;
        [SerializeField] private UISprite _sprite;
        [SerializeField] private string _enableIconName;
        [SerializeField] private string _disableIconName;

        public event LobbySettingsWidget.ClickEvent OnControlBtnClick;

        public event LobbySettingsWidget.SliderChangeEvent OnSliderValueChange;

        /// <summary>
        /// True shows the enabled icon and the slider; false shows the disabled icon and hides the
        /// slider.
        /// </summary>
        public void SetActive(bool state)
        {
            _sprite.spriteName = state ? _enableIconName : _disableIconName;
            NGUITools.SetActive(_slider.gameObject, state);
        }

        public float SliderValue
        {
            set
            {
                _slider.value = value;
            }
        }

        public void ControlBtnClick()
        {
            if (OnControlBtnClick != null)
            {
                OnControlBtnClick();
            }
        }

        public void SliderValueChange(float value)
        {
            if (OnSliderValueChange != null)
            {
                OnSliderValueChange(value);
            }
        }
    }
}
