using Dramevio.Core;
using UnityEngine;

namespace Dramevio.UI.View
{
    /// <summary>
    /// One video quality choice; a click reports its quality, and SetActive highlights the chosen
    /// one.
    /// </summary>
    public class VideoQualityButton : MonoBehaviour
    {
        public AppSettings.VideoQualities quality;

        [SerializeField]
        private UISprite _highlight;

        public event VideoSettingsView.VideoQualityChange OnVideoButtonClick;

        public void SetActive(bool state)
        {
            _highlight.enabled = state;
        }

        /// <summary>
        /// Called by NGUI when this object is clicked.
        /// </summary>
        private void OnClick()
        {
            if (OnVideoButtonClick != null)
            {
                OnVideoButtonClick(quality);
            }
        }
    }
}
