/*
 * Brings localized string dictionaries for a locale up to date. The constructor asks
 * LocalizationManager which requested dictionaries are outdated and, if none are, registers the
 * cached ones at once and marks receiving as skipped. Otherwise it sends the cached timestamps of
 * the outdated dictionaries through a SyncRequestHost. It then saves the returned strings to the
 * cache and loads the updated dictionaries from the cache into LocalizationManager. Both paths
 * finish by setting the manager's current set to _totalKeys.
 */
using System.Collections.Generic;
using System.Linq;

using Dramevio.Core;
using Dramevio.Core.enums;
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Localization;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class LocalizationReceiver : BaseReceiver
    {
        private string _locale;
        private string[] _keys;
        /// <summary>
        /// Holds the requested keys plus, in additive mode, the current set, without duplicates and
        /// reversed. Example: requested a, b with current set b, c gives the union a, b, c, stored
        /// as c, b, a.
        /// </summary>
        private string[] _totalKeys;

        private LocalizedStringsRequest _request;
        private SyncRequestHost _host;

        private bool _isAdditive;
        private LocalizedStringsRequest.TimestepsPostData _postData;

        public LocalizationReceiver(string locale, bool isAdditive, params string[] dictionariesKeys)
            : base(true)
        {
            var keys = LocalizationManager.Instance.GetOutdatedDictionaries(locale, isAdditive, dictionariesKeys).ToArray();

            _locale = locale;
            _isAdditive = isAdditive;
            _keys = keys;
            _totalKeys = dictionariesKeys
                .Union(!isAdditive ? new List<string>() : LocalizationManager.Instance.CurrentSet)
                .Reverse()
                .ToArray();

            if (keys.Length == 0)
            {
                // Skipping leaves _request and _host null; Receive then reports success without
                // calling ReceiveInternal.
                _isReceivingSkipped = true;

                RegisterLoadedStrings();

                UnityEngine.Debug.Log("<color=blue>localization update not needed</color>");
                return;
            }

            Dictionary<string, Dictionary<string, long>> timestamps = LocalizationCaching.GetTimestamps(keys, locale);
            _postData = new LocalizedStringsRequest.TimestepsPostData(timestamps);

            _request = new LocalizedStringsRequest(_postData, AppSettings.Instance.Features.Select(x => x.FeatureId).ToArray());
            _host = new SyncRequestHost(App.Instance.ServerInfo.apiHost, AppSettings.Instance.AuthSettings.UserID, AppSettings.Instance.SPID, AppSettings.Instance.API_VERSION,
                AppSettings.Instance.CLOUDAPP_VERSION, _request);

            _host.OnResponseSuccess += OnLocalizationReceived;
            _host.OnResponseFailure += OnLocalizationFailed;
        }

        protected override void ReceiveInternal()
        {
            _host.Execute();
        }

        private void OnLocalizationReceived(IAppDataRequest sender, object response)
        {
            var localizedStrings = _request.Result;
            // Both processors run before the null check below, so they also receive a null result.
            PackagesResponseProcessor.UpdateChangedPackages(localizedStrings);
            LocalizationResponseProcessor.ParseSpecialSymbols(localizedStrings);

            if (localizedStrings != null)
            {
                LocalizationCaching.SaveToCache(localizedStrings);
            }

            RegisterLoadedStrings();
            FireOnReceive(true, string.Empty);
        }

        private void OnLocalizationFailed(IAppDataRequest sender, object response)
        {
            FireOnReceive(false, sender.Error);
        }

        /// <summary>
        /// Only the outdated keys are reloaded from cache; in the skipped case _keys is empty, so
        /// only the current set is updated.
        /// </summary>
        private void RegisterLoadedStrings()
        {
            Dictionary<string, Dictionary<string, string>> dictionaries = LocalizationCaching.LoadFromCache(_keys, _locale);

            foreach (var pair in dictionaries)
            {
                LocalizationManager.Instance.UpdateDictionary(_locale, pair.Key, pair.Value, false);
            }

            LocalizationManager.Instance.UpdateCurrentSet(_locale, _totalKeys.ToList(), _isAdditive);
        }

        public override void Dispose()
        {
            base.Dispose();

            // _host is null when receiving was skipped.
            if (_host != null)
            {
                if (_host.State == RequestState.Running)
                {
                    _host.Abort();
                }
            }
        }
    }
}
