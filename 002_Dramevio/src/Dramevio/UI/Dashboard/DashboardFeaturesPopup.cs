using System.Collections.Generic;
using Dramevio.Common.Localization;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.UI.Dashboard
{
    /// <summary>
    /// The list of the app's features (courses) at the top of the dashboard. Choosing one reports
    /// its feature id as a string. The popup's change callback must be wired to PopupValueChange.
    /// </summary>
    public class DashboardFeaturesPopup : MonoBehaviour
    {
        public event DashboardWidget.StringValueChange OnFeaturesChange;

        [SerializeField]
        private UIPopupList _popupList;

        private readonly List<string> _featureIds = new List<string>();
        private bool _isSettingUp;

        /// <summary>
        /// Lists the features by their localized names ("feature{id}Name") and shows the first,
        /// without reporting it.
        /// </summary>
        public void Setup()
        {
            _isSettingUp = true;
            _featureIds.Clear();
            _popupList.items.Clear();
            foreach (var feature in AppSettings.Instance.Features)
            {
                _featureIds.Add(feature.FeatureId.ToString());
                _popupList.items.Add(LocalizationManager.GetString("feature" + feature.FeatureId + "Name"));
            }

            _popupList.value = _popupList.items.Count > 0 ? _popupList.items[0] : null;
            _isSettingUp = false;
        }

        public void SetActive(bool state)
        {
            NGUITools.SetActive(gameObject, state);
        }

        public void PopupValueChange()
        {
            int index = _popupList.items.IndexOf(_popupList.value);
            if (_isSettingUp || index < 0)
            {
                return;
            }

            if (OnFeaturesChange != null)
            {
                OnFeaturesChange(_featureIds[index]);
            }
        }
    }
}
