/*
 * Wraps any app data request as a receiver so it can run wherever receivers are expected. The
 * extension methods build the wrapper either alone or inside a one-element list. The wrapper
 * executes the request in ReceiveInternal and forwards success or failure, with the request's
 * Error text, to FireOnReceive. On disposal it aborts the request if it is still running.
 */
using System.Collections.Generic;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
    public static class RequestReceiverExtenstions
    {
        public static RequestReceiver<TRequestType> WrapInReceiver<TRequestType>(this TRequestType request)
            where TRequestType : IAppDataRequest
        {
            return new RequestReceiver<TRequestType>(request);
        }
        public static List<IReceiver> WrapInReceiverCollection<TRequestType>(this TRequestType request)
            where TRequestType : IAppDataRequest
        {
            return new List<IReceiver>() { new RequestReceiver<TRequestType>(request) };
        }
    }
    public class RequestReceiver<TRequestType> : BaseReceiver where TRequestType : IAppDataRequest
    {
        /// <summary>
        /// Public so callers can reach the typed request, and its result, after success.
        /// </summary>
        public TRequestType Request { get; private set; }

        public RequestReceiver(TRequestType request) : base(true)
        {
            this.Request = request;
            Request.OnResponseSuccess += (o, e) => FireOnReceive(true, string.Empty);
            Request.OnResponseFailure += (o, e) => FireOnReceive(false, o.Error);
        }

        protected override void ReceiveInternal()
        {
            Request.Execute();
        }


        public override void Dispose()
        {
            base.Dispose();
            if (Request != null && Request.State == RequestState.Running)
            {
                Request.Abort();
            }
        }
    }
}
