/*
 * Exposes the trolley pop-up's NGUI parts through one shared instance. Two properties read and
 * write the button and overlay background sprite names directly, the button's transform is handed
 * out, and one method switches the button between usable and disabled.
 */
using UnityEngine;

namespace Dramevio.UI
{
    public class TrolleyPopUpView : UnitySingleton<TrolleyPopUpView>
    {
        [SerializeField]
        private UISprite _borderSprite;

        [SerializeField]
        private UISprite _buttonBackgroundSprite;

        [SerializeField]
        private UISprite _panelBackgroundSprite;

        [SerializeField]
        private UIButton _trolleyButton;

        /// <summary>
        /// Get/Set sprite name of the button background.
        /// </summary>
        public string ButtonBackgroundSprite
        {
            get { return _buttonBackgroundSprite.spriteName; }
            set { _buttonBackgroundSprite.spriteName = value; }
        }

        /// <summary>
        /// Get/Set background of overlay.
        /// </summary>
        public string PanelBackgroundSprite
        {
            get { return _panelBackgroundSprite.spriteName; }
            set { _panelBackgroundSprite.spriteName = value; }
        }

        /// <summary>
        /// Get trolley button transform.
        /// </summary>
        public Transform TrolleyButton
        {
            get { return _trolleyButton.transform; }
        }

        /// <summary>
        /// Enable/Disable TrolleyButton.
        /// </summary>
        /// <param name="state">State.</param>
        public void SetButtonEnable(bool state)
        {
            // The second argument applies the Normal or Disabled colour at once instead of fading
            // to it.
            _trolleyButton.SetState(state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            // Changing the colour alone leaves the button clickable. Turning its collider off is
            // what stops touches from reaching it, so both lines must change together.
            _trolleyButton.GetComponent<Collider>().enabled = state;
        }
    }
}
