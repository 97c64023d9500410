/*
 * Queries the info for a given spid from two regions at once and reports the first successful
 * response. Both requests share one state: the first failure while running only marks HalfFailed,
 * and a second failure marks Failed and reports the error. The first success marks Completed,
 * aborts both requests and makes later callbacks return early. ReceiveInternal starts the pair
 * only from Initialized or Failed, so a failed receiver can be started again.
 */
using System;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public sealed class SpidInfoEditorReceiver : BaseReceiver
    {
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

        public SpidInfoEditorReceiver(string spid)
            : base(true)
        {
            _spidInfoChinese = new SpidInfoRequest(spid, SpidInfoRequest.Region.Chinese);
            _spidInfoChinese.OnResponseSuccess += (o, e) => OnSpidInfoRecieved(_spidInfoChinese.Result);
            _spidInfoChinese.OnResponseFailure += OnSpidInfoFailed;

            _spidInfoSingapore = new SpidInfoRequest(spid, SpidInfoRequest.Region.Singapore);
            _spidInfoSingapore.OnResponseSuccess += (o, e) => OnSpidInfoRecieved(_spidInfoSingapore.Result);
            _spidInfoSingapore.OnResponseFailure += OnSpidInfoFailed;

            _state = State.Initialized;
        }

        public SpidInfoResponse Result { get; private set; }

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
            // Running, HalfFailed or Completed means a round is in progress or has already
            // succeeded, so the call is ignored.
            if (_state != State.Initialized && _state != State.Failed) return;
            _state = State.Running;

            _spidInfoChinese.Execute();
            _spidInfoSingapore.Execute();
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
            // The error reported is the one from the request that failed second.
            _state = State.Failed;
            FireOnReceive(false, sender.Error);
        }

        private void OnSpidInfoRecieved(SpidInfoResponse result)
        {
            if (_state == State.Completed)
                return;
            // Completed is set before the aborts, so any callback that arrives after this point
            // returns early.
            _state = State.Completed;
            _spidInfoSingapore.Abort();
            _spidInfoChinese.Abort();
            Result = result;
            FireOnReceive(true, String.Empty);
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_spidInfoSingapore != null && _spidInfoSingapore.State == RequestState.Running)
            {
                _spidInfoSingapore.Abort();
            }
            if (_spidInfoChinese != null && _spidInfoChinese.State == RequestState.Running)
            {
                _spidInfoChinese.Abort();
            }
        }
    }
}
