/*
 * Holds the registration screen. It exposes a serialized description for the shared label and
 * toggles its root on Show and Hide. When no root is assigned, it uses its own GameObject.
 */
namespace Dramevio.UI.View
{
    using UnityEngine;

    class RegisterWidget : UnitySingleton<RegisterWidget>
    {
        #region Members
        [SerializeField] private string _description;
        [SerializeField] private GameObject _root;

        #endregion

        #region Properties
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        #endregion

        private void Start()
        {
            if (_root == null)
            {
                _root = gameObject;
            }
        }

        public void Show()
        {
            // Show is skipped while the root is unset or destroyed, for example when Show runs
            // before Start has supplied the fallback.
            if(!_root) return;

            _root.SetActive(true);
        }

        public void Hide()
        {
            if (!_root) return;

            _root.SetActive(false);
        }
    }
}
