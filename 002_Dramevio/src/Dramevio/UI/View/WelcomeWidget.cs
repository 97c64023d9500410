/*
 * Holds the welcome screen. It toggles its root like the other login screens and turns its two
 * button callbacks into OnPlayNowClick and OnLoginClick events, which LoginManager subscribes to.
 */
using System;
using UnityEngine;

namespace Dramevio.UI.View
{
    class WelcomeWidget : UnitySingleton<WelcomeWidget>
    {
        #region Delegates

        public event EventHandler OnPlayNowClick;
        public event EventHandler OnLoginClick;

        #endregion

        #region Members
        [SerializeField] private GameObject _root;
        [SerializeField] private string _description;
        #endregion

        #region Properties

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The fallback root is set in Start, not Awake, so Show or Hide called earlier does
        /// nothing when no root was serialized.
        /// </summary>
        private void Start()
        {
            if (_root == null)
            {
                _root = gameObject;
            }
        }

        public void Show()
        {
            if (!_root) return;

            _root.SetActive(true);
        }

        public void Hide()
        {
            if (!_root) return;

            _root.SetActive(false);
        }

        public void PlayNowClick()
        {
            if (OnPlayNowClick != null)
            {
                // Both click events are raised with a null sender and null args.
                OnPlayNowClick(null, null);
            }
        }

        public void LoginClick()
        {
            if (OnLoginClick != null)
            {
                OnLoginClick(null, null);
            }
        }
        #endregion
    }
}
