/*
 * Refreshes the app-wide spid info for the configured SPID by querying two regions at once. If the
 * stored info was received within the last day, receiving is skipped and no requests are created.
 * One failure while running is tolerated and a second reports the error. The first non-null
 * success wins: it aborts both requests and stores the result on App, and if its server info
 * differs from the App's current one, the periodic content-version check is reset.
 */
using System;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class SpidInfoReceiver : BaseReceiver
    {
        /// <summary>
        /// 24*60 minutes is one day; info received 10 hours ago is newer than now minus this span
        /// and is reused.
        /// </summary>
        private const float _UPDATE_INTERVAL_MINUTES = 24*60;
        private readonly SpidInfoRequest _spidInfoChinese;
        private readonly SpidInfoRequest _spidInfoSingapore;
        private State _state;

        private enum State
        {
            Initialized,
            Running,
            HalfFailed,
            Failed,
            Completed,
        }

        public SpidInfoReceiver() : base(true)
        {
            //define whether we need to update spid info or not.
            if (UnitySingleton<App>.Instance.SpidInfo != null && 
                UnitySingleton<App>.Instance.SpidInfo.receiveTime > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
            {
                // When skipped, both request fields stay null, which DownloadedBytes and Dispose
                // handle with null checks.
                _isReceivingSkipped = true;
                Debug.Log("<color=blue>spid info update not needed</color>");
                return;
            }

            _spidInfoChinese = new SpidInfoRequest(AppSettings.Instance.SPID, SpidInfoRequest.Region.Chinese);
            _spidInfoChinese.OnResponseSuccess += (o, e) => OnSpidInfoRecieved(_spidInfoChinese.Result);
            _spidInfoChinese.OnResponseFailure += OnSpidInfoFailed;

            _spidInfoSingapore = new SpidInfoRequest(AppSettings.Instance.SPID, SpidInfoRequest.Region.Singapore);
            _spidInfoSingapore.OnResponseSuccess += (o, e) => OnSpidInfoRecieved(_spidInfoSingapore.Result);
            _spidInfoSingapore.OnResponseFailure += OnSpidInfoFailed;

            _state = State.Initialized;
        }

        public override int DownloadedBytes
        {
            get
            {
                if (_spidInfoSingapore == null || _spidInfoChinese == null) return 0;
                return _spidInfoSingapore.Downloaded + _spidInfoChinese.Downloaded;
            }
        }

        protected override void ReceiveInternal()
        {
            // Running, HalfFailed or Completed means a round is in progress or already succeeded,
            // so the call is ignored.
            if (_state != State.Initialized && _state != State.Failed) return;
            _state = State.Running;

            _spidInfoChinese.Execute();
            _spidInfoSingapore.Execute();
        }

        public override void Dispose()
        {
            // Aborts each existing request whatever its state.
            if (_spidInfoSingapore != null) _spidInfoSingapore.Abort();
            if (_spidInfoChinese != null) _spidInfoChinese.Abort();
        }

        private void OnSpidInfoFailed(IAppDataRequest sender, object response)
        {
            if (_state == State.Completed) 
                return;
            if (_state == State.Running)
            {
                _state = State.HalfFailed;
                return;
            }
            _state = State.Failed;
            FireOnReceive(false, sender.Error);
        }

        private void OnSpidInfoRecieved(SpidInfoResponse result)
        {
            if (_state == State.Completed)
                return;
            // A null response counts as one request failing; the Singapore request is passed only
            // as the sender whose Error is reported if this is the second failure.
            if (result == null)
            {
                OnSpidInfoFailed(_spidInfoSingapore, null);
                return;
            }
            // Completed is set before the aborts, so any callback that arrives afterwards returns
            // early.
            _state = State.Completed;
            _spidInfoSingapore.Abort();
            _spidInfoChinese.Abort();

            if (UnitySingleton<App>.Instance.ServerInfo != result.serverInfo)
            {
                AppSettings.Instance.UserSettings.ResetContentVersionPeriodicCheck();
            }

            UnitySingleton<App>.Instance.SpidInfo = result;

            FireOnReceive(true, String.Empty);
        }
    }
}
