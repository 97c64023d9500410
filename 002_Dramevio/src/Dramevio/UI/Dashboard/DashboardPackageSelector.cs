using System.Collections.Generic;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// The list of packages the dashboard can be narrowed to, by title. Choosing one reports its
    /// package id; "0" stands for all courses. The popup's change callback must be wired to
    /// PopupValueChange.
    /// </summary>
    public class DashboardPackageSelector : MonoBehaviour
    {
        public event DashboardWidget.StringValueChange OnPackageChange;

        [SerializeField]
        private UIPopupList _popup;

        private Dictionary<string, string> _packageIdByTitle = new Dictionary<string, string>();
        private bool _isSettingUp;

        public UIPopupList Popup
        {
            get { return _popup; }
        }

        /// <summary>
        /// Lists the titles and shows "all courses" (id "0") without reporting it.
        /// </summary>
        public void Setup(Dictionary<string, string> packageIdByTitle)
        {
            _isSettingUp = true;
            _packageIdByTitle = packageIdByTitle;
            _popup.items = new List<string>(packageIdByTitle.Keys);
            _popup.value = null;
            foreach (var pair in packageIdByTitle)
            {
                if (pair.Value == "0")
                {
                    _popup.value = pair.Key;
                }
            }

            _isSettingUp = false;
        }

        public void PopupValueChange()
        {
            string packageId;
            if (_isSettingUp || _popup.value == null || !_packageIdByTitle.TryGetValue(_popup.value, out packageId))
            {
                return;
            }

            if (OnPackageChange != null)
            {
                OnPackageChange(packageId);
            }
        }
    }
}
