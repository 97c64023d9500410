/*
 * Drives the lobby's top bar. Five buttons raise click events to listeners, and one State value
 * marks which of the gallery, profile, settings or feedback buttons is selected. Applying a state
 * forces the back button on and hides the logo, unless told not to. It then passes each section
 * button a selected flag through SetButtonActive. The gallery button's visibility is re-read from
 * IsGalleryAvailable every time a state is applied, so set that flag before assigning State or
 * calling Refresh.
 */
using UnityEngine;
using Dramevio.UI;

namespace Dramevio.UI.Widgets
{
    public sealed class LobbyHUDWidget : Widget
    {
        #region Public properties

        public event SystemUIScene.ClickEvent OnGalleryBtnClick;
        public event SystemUIScene.ClickEvent OnProfileBtnClick;
        public event SystemUIScene.ClickEvent OnSettingsBtnClick;
        public event SystemUIScene.ClickEvent OnBackBtnClick;
        public event SystemUIScene.ClickEvent OnFeedbackBtnClick;

        public enum LobbyHUDStates
        {
            None,
            Gallery,
            Profile,
            Settings,
            Feedback,
        }

        /// <summary>
        /// The setter reapplies the buttons only when the value changes, so assigning the current
        /// state again does nothing. Use Refresh to redraw without changing the state.
        /// </summary>
        public LobbyHUDStates State
        {
            get
            {
                return _currentState;
            }
            set
            {
                if (_currentState != value)
                {
                    SetState(value);
                    _currentState = value;
                }
            }
        }

        /// <summary>
        /// Read by SetButtonActive on every state change to show or hide the gallery button.
        /// Changing it alone has no visible effect until State changes or Refresh runs.
        /// </summary>
        public bool IsGalleryAvailable
        {
            get; set;
        }
        #endregion

        #region Unity Inspector properties
        [SerializeField]
        private UIButton _galleryButton;

        [SerializeField]
        private UIButton _profileButton;

        [SerializeField]
        private UIButton _settingsButton;

        [SerializeField]
        private UIButton _backButton;

        [SerializeField]
        private UIButton _feedbackButton;

        [SerializeField]
        private UISprite _logoSprite;
        #endregion

        #region Private fields
        /// <summary>
        /// Starts as None, the first enum member. Because the State setter skips equal values,
        /// assigning None before any other state leaves the buttons untouched.
        /// </summary>
        LobbyHUDStates _currentState;
        #endregion

        #region Public methods

        /// <summary>
        /// The back button and the logo share one slot: showing one always hides the other.
        /// </summary>
        public void SetBackBtnEnabled(bool state)
        {
            _backButton.gameObject.SetActive(state);
            _logoSprite.gameObject.SetActive(!state);
        }

        /// <summary>
        /// isFull is passed on as isBackBtnAffected, so Refresh(false) redraws the section buttons
        /// without forcing the back button visible.
        /// </summary>
        public void Refresh(bool isFull = true)
        {
            SetState(_currentState, isFull);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// A state of true means selected. The collider is switched off so the selected button
        /// cannot be clicked again, and any LobbyUIButton on it gets the selected look. Buttons
        /// that are inactive in the hierarchy are left as they are.
        /// </summary>
        private void SetButtonActive(UIButton button, bool state)
        {
            // Access may be denied for client
            if (button == _galleryButton)
            {
                // The gallery button is shown or hidden by IsGalleryAvailable whatever the state
                // is. When it is hidden, the activeInHierarchy check below skips it.
                button.gameObject.SetActive(IsGalleryAvailable);
            }

            if (button.gameObject.activeInHierarchy)
            {
                button.GetComponent<Collider>().enabled = !state;
                LobbyUIButton lobbyButton = button.GetComponent<LobbyUIButton>();
                if (lobbyButton != null)
                {
                    lobbyButton.SetActive(state);
                }
            }
        }

        /// <summary>
        /// Each case selects at most one section button and deselects the others, and None
        /// deselects all of them. The back button is forced on unless isBackBtnAffected is false.
        /// </summary>
        private void SetState(LobbyHUDStates state, bool isBackBtnAffected = true)
        {
            if (isBackBtnAffected)
            {
                SetBackBtnEnabled(true);
            }

            switch (state)
            {
                case LobbyHUDStates.None:
                    SetButtonActive(_galleryButton, false);
                    SetButtonActive(_profileButton, false);
                    SetButtonActive(_settingsButton, false);
                    SetButtonActive(_feedbackButton, false);
                    break;

                case LobbyHUDStates.Gallery:
                    SetButtonActive(_galleryButton, true);
                    SetButtonActive(_profileButton, false);
                    SetButtonActive(_settingsButton, false);
                    SetButtonActive(_feedbackButton, false);
                    break;

                case LobbyHUDStates.Profile:
                    SetButtonActive(_galleryButton, false);
                    SetButtonActive(_profileButton, true);
                    SetButtonActive(_settingsButton, false);
                    SetButtonActive(_feedbackButton, false);
                    break;

                case LobbyHUDStates.Settings:
                    SetButtonActive(_galleryButton, false);
                    SetButtonActive(_profileButton, false);
                    SetButtonActive(_settingsButton, true);
                    SetButtonActive(_feedbackButton, false);
                    break;

                case LobbyHUDStates.Feedback:
                    SetButtonActive(_galleryButton, false);
                    SetButtonActive(_profileButton, false);
                    SetButtonActive(_settingsButton, false);
                    SetButtonActive(_feedbackButton, true);
                    break;

                default: Debug.LogWarning("Unpredictable LobbyHUD state");
                    break;
            }
        }

        /// <summary>
        /// Each click handler raises its event only when it has at least one subscriber, so an
        /// empty delegate is never invoked.
        /// </summary>
        public void GalleryBtnClick()
        {
            if (OnGalleryBtnClick != null)
            {
                OnGalleryBtnClick();
            }
        }

        public void ProfileBtnClick()
        {
            if (OnProfileBtnClick != null)
            {
                OnProfileBtnClick();
            }
        }

        public void SettingsBtnClick()
        {
            if (OnSettingsBtnClick != null)
            {
                OnSettingsBtnClick();
            }
        }

        public void BackBtnClick()
        {
            if (OnBackBtnClick != null)
            {
                OnBackBtnClick();
            }
        }

        public void FeedbackBtnClick()
        {
            if (OnFeedbackBtnClick != null)
            {
                OnFeedbackBtnClick();
            }
        }
        #endregion

        /// <summary>
        /// Plays the back button's clicked look through its LobbyUIButton, which must be present on
        /// that object.
        /// </summary>
        public void IndicateBackClick()
        {
            _backButton.GetComponent<LobbyUIButton>().SetClicked();
        }
    }
}
