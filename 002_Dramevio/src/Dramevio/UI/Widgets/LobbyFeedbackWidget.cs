/*
 * Wraps an NGUI feedback panel. Content reads and writes the text of the input field, Enabled
 * switches the submit button on or off, and Show and Hide turn the panel root on and off. The
 * Enabled getter reads back the button's collider, which SetButtonState always changes together
 * with the button's visual state.
 */
using UnityEngine;
using Dramevio.UI;

namespace Dramevio.UI.Widgets
{
    public class LobbyFeedbackWidget : Widget
    {
        #region Public properties

        public string Content
        {
            get
            {
                return _submitContent.value;
            }
            set
            {
                _submitContent.value = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return _submitButton.GetComponent<Collider>().enabled;
            }
            set
            {
                SetButtonState(_submitButton, value);
            }
        }

        #endregion

        #region Private fields
        [SerializeField]
        private GameObject _widgetRoot;

        [SerializeField]
        private UIInput _submitContent;

        [SerializeField]
        private UIButton _submitButton;
        #endregion

        #region Protected methods

        public override void Show()
        {
            NGUITools.SetActive(_widgetRoot, true);
        }

        public override void Hide()
        {
            NGUITools.SetActive(_widgetRoot, false);
        }

        private void SetButtonState(UIButton button, bool state)
        {
            // The visual state and the collider change together, so a button that looks disabled
            // also stops taking clicks. The Enabled getter relies on the collider staying in step
            // with the look.
            button.state = state ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
            button.GetComponent<Collider>().enabled = state;
        }

        #endregion
    }
}
