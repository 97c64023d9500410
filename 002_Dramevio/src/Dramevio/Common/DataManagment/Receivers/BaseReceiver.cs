/*
 * Base for receivers driven by the loading controller. Receive either calls the subclass's
 * ReceiveInternal or, when receiving is skipped, reports success at once. Subclasses report
 * results through FireOnReceive, which raises OnReceive with a message and an error type. The
 * constructor subscribes OnItemReceived first, so atomic receivers already show Progress 1 when
 * later subscribers such as the controller run. Static helpers read text resources and refresh
 * cached responses.
 */
using Dramevio.Common.Caching;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Utils;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public abstract class BaseReceiver : IReceiver
    {
        protected const string RESP = "resp://";

        private readonly bool _isAtomicProgress;

        protected bool _isDisposed;
        protected bool _isReceivingSkipped;

        public OnRecieveArgs OnReceive { get; set; }

        public virtual float Progress { get; private set; }

        public virtual int DownloadedBytes { get; private set; }

        protected BaseReceiver(bool isAtomicProgress = true)
        {
            _isAtomicProgress = isAtomicProgress;
            OnReceive += OnItemReceived;
        }

        protected static string LoadResource(string path)
        {
            string localPath = path.Substring(RESP.Length);
            var resource = UnityEngine.Resources.Load(localPath, typeof(Object));

            if (resource)
            {
                if (resource is TextAsset)
                {
                    return (resource as TextAsset).text;
                }

                Debug.LogError(string.Format("Resource at {0} isn't a text asset!", path));
            }
            else
            {
                Debug.LogError(string.Format("Can't find resource at {0}!", path));
            }

            return string.Empty;
        }

        protected static TDataType LoadResourceFromJson<TDataType>(string path) where TDataType : class
        {
            string data = LoadResource(path);
            return Json.DeserializeFromString<TDataType>(data);
        }

        protected static TResponseType UpdateAndRetrieveFromCache<TResponseType>(TResponseType result) where TResponseType : class, new()
        {
            return ResponseCaching.UpdateAndRetrieveFromCache(result, AppSettings.Instance.AuthSettings.UserID);
        }

        protected void FireOnReceive(bool isLoaded, string error)
        {
            if (OnReceive != null)
            {
                // Success always carries NoError and failure always carries SuccessFail, whatever
                // the message.
                OnReceive(isLoaded, error, isLoaded ? DataErrorType.NoError : DataErrorType.SuccessFail);
            }
        }

        protected void FireOnReceive(bool isLoaded, DataError error)
        {
            // A null error falls back to the string overload, so its error type then comes only
            // from isLoaded.
            if (error == null)
            {
                FireOnReceive(isLoaded, (string)null);
                return;
            }

            if (OnReceive != null)
            {
                OnReceive(isLoaded, (string)error, error.errorType);
            }
        }

        private void OnItemReceived(bool isLoaded, string error, DataErrorType errorType)
        {
            if (!isLoaded)
            {
                return;
            }

            // With non-atomic progress nothing is set here; Progress and DownloadedBytes stay 0
            // unless a subclass overrides them.
            if (_isAtomicProgress)
            {
                Progress = 1;
            }
        }

        public virtual void Register()
        { }

        public void Receive()
        {
            // A disposed receiver logs and returns without raising OnReceive, so a controller
            // waiting on it gets no result.
            if (_isDisposed)
            {
                Debug.LogError("Attempt to load already loaded item!");
                return;
            }

            if (!_isReceivingSkipped)
            {
                ReceiveInternal();
            }
            else
            {
                FireOnReceive(true, string.Empty);
            }
        }

        protected virtual void ReceiveInternal()
        {
        }

        public virtual void Dispose()
        {
            _isDisposed = true;
        }

        public bool IsReceivingSkipped()
        {
            return _isReceivingSkipped;
        }
    }
}
