namespace Dramevio.UI.View
{
    using UnityEngine;
    using System;

    /// <summary>
    /// Password reset panel; submits the text of the email label.
    /// </summary>
    class ResetPasswordWidget : UnitySingleton<ResetPasswordWidget>
    {
        #region PUBLIC STATIC FIELDS

        /// <summary>
        /// delegate for ResetPassword event
        /// </summary>
        public event EventHandler<ResetPassEventArgs> OnResetPassClick;

        #endregion

        #region PUBLIC SERIALIZED FIELDS

        /// <summary>
        /// root object of the screen
        /// </summary>
        [SerializeField]
        private GameObject _root;
        /// <summary>
        /// describers label in screen
        /// </summary>
        [SerializeField]
        private string _description;

        /// <summary>
        /// widget which contains user email
        /// </summary>
        [SerializeField]
        private UILabel _emailLabel;
        #endregion

        #region COMPUTED PUBLIC PROPERTIES

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        #endregion

        #region INHERITED MEMBERS

        private void Start()
        {
            if (_root == null)
            {
                _root = gameObject;
            }
        }

        /// <summary>
        /// Shows the scrren.
        /// </summary>
        public void Show()
        {
            if (!_root) return;

            _root.SetActive(true);
        }

        /// <summary>
        /// Hides the scrren.
        /// </summary>
        public void Hide()
        {
            if (!_root) return;

            _root.SetActive(false);
        }

        /// <summary>
        /// Sender is null; the args carry the email label text as it is at click time.
        /// </summary>
        public void ResetPassClick()
        {
            if (OnResetPassClick != null)
            {
                OnResetPassClick(null, new ResetPassEventArgs(_emailLabel.text));
            }
        }
        #endregion
    }
}
