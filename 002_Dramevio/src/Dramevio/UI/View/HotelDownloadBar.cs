/*
 * Shows download progress as a slider with a caption and an extra info label, appearing by
 * activating its own GameObject. Set updates the value and caption and activates the object. Show
 * acts only when the object is inactive and then sets the caption to the localized downloading
 * text. Hide acts only when the object is active.
 */
using System;
using Dramevio.Common.Localization;
using UnityEngine;

namespace Dramevio.UI.View
{
    public class HotelDownloadBar : MonoBehaviour
    {
        [SerializeField] private UISlider _slider;
        [SerializeField] private UILabel _textLable;
        [SerializeField] private UILabel _infoLabel;

        public float Progress
        {
            get { return _slider.value; }
            // NGUI's UISlider works on a 0 to 1 range, so pass fractions, such as 0.25 for a
            // quarter.
            set { _slider.value = value; }
        }

        public string Text
        {
            get { return _textLable.text; }
            set { _textLable.text = value; }
        }

        public string Info
        {
            get { return _infoLabel.text;}
            set { _infoLabel.text = value; }
        }

        public void Set(float progress, string text)
        {
            Progress = progress;
            Text = text;
            this.gameObject.SetActive(true);
        }

        public void Show(string text = null)
        {
            // Returns early when the bar is already showing, so a text passed in that case is not
            // applied.
            if ( this.gameObject.activeSelf )
            {
                return;
            }

            if ( text != null )
            {
                Text = text;
            }

            this.gameObject.SetActive(true);
            _textLable.text = CommonLocalization.Downloading;
        }
        public void Hide()
        {
            // Returns early when already hidden, so repeated Hide calls are harmless.
            if ( !this.gameObject.activeSelf )
            {
                return;
            }
            this.gameObject.SetActive(false);
        }
    }
}
