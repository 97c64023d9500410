/*
 * Wraps the login form. Its properties read and write the username label, the password input and
 * the remember toggle. Show and Hide toggle the root object. The two click methods raise events,
 * with SubmitClick taking a snapshot of the form at that moment.
 */
using System;
using UnityEngine;

namespace Dramevio.UI.View
{
    public class EnterWidget : UnitySingleton<EnterWidget>
    {
        #region Members
        [SerializeField] private string _description;
        [SerializeField] private UIToggle _remember;
        /// <summary>
        /// Start falls back to this GameObject when no root is assigned.
        /// </summary>
        [SerializeField] private GameObject _root;
        [SerializeField] private UILabel _userName;
        [SerializeField] private UIInput _userPass;

        public event EventHandler<LoginEventArgs> OnSubmitClick;
        public event EventHandler OnResetPassClick;
        #endregion

        #region Properties
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public bool RememberLogin
        {
            get { return _remember.value; }
        }

        public string Login
        {
            get { return _userName.text; }
            set { _userName.text = value; }
        }

        public string Password
        {
            get { return _userPass.value; }
            set { _userPass.value = value; }
        }
        #endregion

        #region Methods

        private void Start()
        {
            if (_root == null)
            {
                _root = gameObject;
            }
        }

        public void Show()
        {
            // Unity's null check turns this into a no-op if the root is unset, for example before
            // Start has run, or has been destroyed.
            if (!_root) return;

            _root.SetActive(true);
        }

        public void Hide()
        {
            if (!_root) return;

            _root.SetActive(false);
        }

        public void SubmitClick()
        {
            if (OnSubmitClick != null)
            {
                // Login, Password and RememberLogin are read at click time, and the sender is
                // null.
                OnSubmitClick(null, new LoginEventArgs(Login, Password, RememberLogin));
            }
        }

        public void ResetPassClick()
        {
            if (OnResetPassClick != null)
            {
                // The event is raised with a null sender and null args.
                OnResetPassClick(null, null);
            }
        }
        #endregion
    }
}
