/*
 * Shows a player profile panel whose properties read and write NGUI labels. Profile and username
 * text are set directly. The other six values go through UpdateLabel, which also widens the label
 * to fit its text. Show and Hide turn the panel root on and off. Each time the panel is enabled, a
 * screen whose height-to-width ratio is close to 0.75 gets larger icons and a narrower purchase
 * frame.
 */
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    public class LobbyProfileWidget : Widget
    {
        #region Public properties

        public string Profile
        {
            get
            {
                return _profileLabel.text;
            }
            set
            {
                _profileLabel.text = value;
            }
        }

        public string Username
        {
            get
            {
                return _usernameLabel.text;
            }
            set
            {
                _usernameLabel.text = value;
            }
        }

        public string Points
        {
            get
            {
                return _pointsLabel.text;
            }
            set
            {
                UpdateLabel(_pointsLabel, value);
            }
        }

        public string Stars
        {
            get
            {
                return _starsLabel.text;
            }
            set
            {
                UpdateLabel(_starsLabel, value);
            }
        }

        public string Years
        {
            get
            {
                return _yearsLabel.text;
            }
            set
            {
                UpdateLabel(_yearsLabel, value);
            }
        }

        public string Months
        {
            get
            {
                return _monthsLabel.text;
            }
            set
            {
                UpdateLabel(_monthsLabel, value);
            }
        }

        public string Days
        {
            get
            {
                return _daysLabel.text;
            }
            set
            {
                UpdateLabel(_daysLabel, value);
            }
        }

        public string Hours
        {
            get
            {
                return _hoursLabel.text;
            }
            set 
            {
                UpdateLabel(_hoursLabel, value);
            }
        }
        #endregion

        #region Unity Inspector properties
        [SerializeField]
        private UISprite _profileIcon;

        [SerializeField]
        private UISprite _dashboardIcon;

        [SerializeField]
        private UISprite _purchaseIcon;


        [SerializeField]
        private GameObject _widgetRoot;

        [SerializeField]
        private UILabel _profileLabel;

        [SerializeField]
        private UILabel _usernameLabel;

        [SerializeField]
        private UILabel _pointsLabel;

        [SerializeField]
        private UILabel _starsLabel;

        [SerializeField]
        private UILabel _yearsLabel;

        [SerializeField]
        private UILabel _monthsLabel;

        [SerializeField]
        private UILabel _hoursLabel;

        [SerializeField]
        private UILabel _daysLabel;
        #endregion

        #region Public methods

        public override void Show()
        {
            NGUITools.SetActive(_widgetRoot, true);
        }

        public override void Hide()
        {
            NGUITools.SetActive(_widgetRoot, false);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Sizes the label by character count before setting the text: the right anchor offset
        /// becomes 18 units per character plus the left anchor offset. For example, "1250" with a
        /// left offset of 10 gives 4 * 18 + 10 = 82. A null text throws when Length is read.
        /// </summary>
        private void UpdateLabel(UILabel label, string text)
        {
            int newRight = text.Length * 18 + label.leftAnchor.absolute;
            label.rightAnchor.absolute = newRight;
            label.text = text;
        }

        /// <summary>
        /// Runs on every enable. The ratio is height over width, so a 1024x768 landscape screen
        /// gives 0.75 and takes this branch, while 1920x1080 gives 0.5625 and does not. This method
        /// only changes sizes for the matching aspect and never sets them back for other aspects.
        /// </summary>
        void OnEnable()
        {
            float screenAspect = (float)Screen.height / (float)Screen.width;
            if (Mathf.Abs(screenAspect - 0.75f) < 0.01f)
            {
                _profileIcon.width = 125;
                _profileIcon.height = 125;

                _dashboardIcon.width = 125;
                _dashboardIcon.height = 125;

                _purchaseIcon.width = 125;
                _purchaseIcon.height = 125;
                // Expects the purchase icon's first child to carry a UIWidget; that child's
                // anchors are moved 40 units in from each side.
                var frame = _purchaseIcon.transform.GetChild(0).GetComponent<UIWidget>();
                frame.leftAnchor.absolute = 40;
                frame.rightAnchor.absolute = -40;
            }
        }
        #endregion
    }
}
