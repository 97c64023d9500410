/*
 * Runs a batch of receivers as a Unity coroutine, starting them from a queue with a cap on how
 * many are in flight, and registers them only once every one has reported success. Each receiver's
 * OnReceive event starts OnReceiveItem. That moves the receiver from the in-flight list to the
 * register list or, on failure, to the reload list. There the error handler and an auto-retry
 * counter decide whether it is queued again or the load is interrupted. Progress is recomputed
 * each frame from those shared lists, and a static weak-reference registry lets StopAll interrupt
 * every live controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Requests.Core;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment
{
    public sealed class DataLoadingController
    {
        /// <summary>
        /// AwaitFreeSlot waits while more than this many receivers are in flight, so a new one
        /// starts once the count is at most 5.
        /// </summary>
        private const int _MAX_PARALLEL_LOADING = 5;
        private const float _CALC_SPEED_TIMER = 0.2f;

        /// <summary>
        /// Carries the summed DownloadedBytes of uncached resource receivers, a running total
        /// rather than a rate.
        /// </summary>
        public delegate void DownloadedBytesUpdate(int bytes);
        public event DownloadedBytesUpdate OnDownloadedBytesUpdate;

        private readonly DataLoadingType _loadingType;

        private readonly Queue<IReceiver> _receiversToLoad;
        /// <summary>
        /// Receivers that reported success; the main loop ends when its count reaches
        /// _totalLoadingAmount.
        /// </summary>
        private readonly List<IReceiver> _receiversToRegister;
        /// <summary>
        /// Failed receivers awaiting the error decision; only the first one runs the handler, and
        /// later failures wait here and are re-queued with it.
        /// </summary>
        private readonly List<IReceiver> _receiversToReload;
        /// <summary>
        /// Receivers started but not yet reported back, i.e. in flight.
        /// </summary>
        private readonly List<IReceiver> _receiversToDispose;
        private readonly List<IReceiver> _receiversToDownload;
        private readonly Action<float> _onUpdateCallback;
        private readonly Action<bool> _onFinishCallback;

        private int _currentLoadingAmount;
        /// <summary>
        /// Queue size at start; it is the success target of the main loop and the divisor for
        /// Progress.
        /// </summary>
        private int _totalLoadingAmount;

        /// <summary>
        /// Auto retries used since the last success, which resets it to 0.
        /// </summary>
        private byte _currentAutoRetryAmount;
        private byte _maxAutoRetryAmount;

        private bool _isInterrupted;
        /// <summary>
        /// Set once and never cleared, so each controller runs at most one load.
        /// </summary>
        private bool _isLoading;

        private int _summOfBytes;

        private readonly IErrorBehaviourHandler _errorsHandler;

        public float Progress { get; private set; }

        public DataLoadingController(List<IReceiver> receivers, IErrorBehaviourHandler errorsHandler, Action<float> onUpdateCallback,
            Action<bool> onFinishCallback, DataLoadingType loadingType = DataLoadingType.RetryCancel, Byte autoRetryAmount = 0)
        {
            // The reference is weak, so StopAll can reach this controller without keeping it
            // alive.
            lock (_loaders)
            {
                _loaders.Add(new WeakReference(this));
            }
            _receiversToLoad = new Queue<IReceiver>(receivers);
            _receiversToRegister = new List<IReceiver>();
            _receiversToReload = new List<IReceiver>();
            _receiversToDispose = new List<IReceiver>();
            _receiversToDownload = new List<IReceiver>();
            _currentAutoRetryAmount = 0;
            // Zero disables auto retry, so the first failure goes straight to the error handler.
            _maxAutoRetryAmount = autoRetryAmount;
            _onUpdateCallback = onUpdateCallback;
            _onFinishCallback = onFinishCallback;
            _loadingType = loadingType;
            _errorsHandler = errorsHandler;
        }

        private static List<WeakReference> _loaders 
            = new List<WeakReference>();

        public static void StopAll()
        {
            lock (_loaders)
            {
                foreach (WeakReference reference in _loaders)
                {
                    DataLoadingController controller = reference.Target as DataLoadingController;

                    if (controller != null)
                    {
                        controller.Interrupt();
                    }
                }

                // Interrupted controllers are dropped, so a later StopAll reaches only controllers
                // created after this call.
                _loaders.Clear();
            }
        }

        /// <summary>
        /// Creates a controller and waits on its InitiateLoad; the controller is not returned, so
        /// only StopAll can interrupt this load.
        /// </summary>
        public static System.Collections.IEnumerator Load(List<IReceiver> receivers, IErrorBehaviourHandler errorsWidget,
            Action<float> onUpdateCallback, Action<bool> onFinishCallback, DataLoadingType loadingType = DataLoadingType.RetryCancel, Byte autoRetryAmount = 0)
        {
            var dlc = new DataLoadingController(receivers, errorsWidget, onUpdateCallback, onFinishCallback, loadingType, autoRetryAmount);
            yield return CoroutinesManager.Async(dlc.InitiateLoad(), null);
        }

        /// <summary>
        /// Removes this controller's entry and every entry whose target was collected, so the
        /// static list does not keep growing.
        /// </summary>
        ~DataLoadingController()
        {
            lock (_loaders)
            {
                var list = _loaders.Where(t => t.IsAlive && t.Target == this || !t.IsAlive).ToList();

                foreach (var weakReference in list)
                {
                    _loaders.Remove(weakReference);
                }
            }
        }

        /// <summary>
        /// Samples every 0.2 seconds and loops forever; InitiateLoad stops it with StopCoroutine
        /// when the load ends.
        /// </summary>
        private System.Collections.IEnumerator CalculateDonwloadSpeed()
        {
            while (true)
            {
                yield return new WaitForSeconds(_CALC_SPEED_TIMER);
                _summOfBytes = _receiversToDownload.Sum(rec => rec.DownloadedBytes);
                if (OnDownloadedBytesUpdate != null)
                {
                    OnDownloadedBytesUpdate(_summOfBytes);
                }
            }
        }

        /// <summary>
        /// An empty receiver list never enters the loop, so nothing is registered and the finish
        /// callback gets true. A second call only logs a warning and returns without calling the
        /// finish callback.
        /// </summary>
        public System.Collections.IEnumerator InitiateLoad()
        {
            if (_isLoading)
            {
                Debug.LogWarning("Attempt to Load DLC after loading progress already initiated!");
                yield break;
            }

            _isLoading = true;
            _currentLoadingAmount = 0;
            _totalLoadingAmount = _receiversToLoad.Count;
            Coroutine speedCounter = CoroutinesManager.Async(CalculateDonwloadSpeed(), null);

            foreach (IReceiver receiver in _receiversToLoad)
            {
                AddReceiveHandler(receiver);
            }

            while (_receiversToRegister.Count < _totalLoadingAmount)
            {
                UpdateLoadingProgress();

                if (_onUpdateCallback != null)
                {
                    _onUpdateCallback(Progress);
                }

                // An empty queue while successes are still missing means receivers are in flight
                // or awaiting error handling, so the loop polls once per frame.
                if (_receiversToLoad.Count == 0)
                {
                    if (_isInterrupted)
                    {
                        break;
                    }

                    yield return new WaitForEndOfFrame();
                    continue;
                }

                // The interrupt check after this wait keeps any new receiver from starting once
                // the load is interrupted.
                yield return CoroutinesManager.Async(AwaitFreeSlot(), null);

                if (_isInterrupted)
                {
                    break;
                }

                IReceiver receiver = _receiversToLoad.Dequeue();
                var resourceReceiver = receiver as ResourceReceiver;

                // Contains keeps a retried receiver from being counted twice in the byte total.
                if (resourceReceiver != null && !resourceReceiver.IsCached)
                {
                    if (!_receiversToDownload.Contains(receiver))
                    {
                        _receiversToDownload.Add(receiver);
                    }
                }

                receiver.Receive();

                _receiversToDispose.Add(receiver);
                _currentLoadingAmount++;
            }

            if (_isInterrupted)
            {
                // On interrupt, in-flight and successful receivers are disposed and none is
                // registered.
                _receiversToDispose.ForEach(receiver => receiver.Dispose());
                _receiversToRegister.ForEach(reciever => reciever.Dispose());
            }
            else
            {
                // This is reached only when every receiver succeeded, so registration is
                // all-or-nothing.
                _receiversToRegister.ForEach(receiver => receiver.Register());
            }
            
            _receiversToDownload.Clear();

            if (speedCounter != null)
            {
                CoroutinesManager.Instance.StopCoroutine(speedCounter);
            }

            if (_onFinishCallback != null)
            {
                _onFinishCallback(!_isInterrupted);
            }
        }

        /// <summary>
        /// Adds the progress of successful, in-flight and retry-waiting receivers and divides by
        /// the total; queued receivers count as 0. Example: with 4 receivers, two that succeeded at
        /// 1 each and one in flight at 0.5 give 2.5 / 4 = 0.625. It is only called while the total
        /// is above 0, so it never divides by zero.
        /// </summary>
        private void UpdateLoadingProgress()
        {
            Progress = _receiversToRegister.Aggregate(0f, (progress, rec) => progress + rec.Progress);
            Progress = _receiversToDispose.Aggregate(Progress, (progress, rec) => progress + rec.Progress);
            Progress = _receiversToReload.Aggregate(Progress, (progress, rec) => progress + rec.Progress);
            Progress /= _totalLoadingAmount;
        }

        /// <summary>
        /// Each result runs OnReceiveItem as its own coroutine, so error handling can wait without
        /// blocking the receiver's callback.
        /// </summary>
        private void AddReceiveHandler(IReceiver receiver)
        {
            receiver.OnReceive += (loaded, error, type) => CoroutinesManager.Async(OnReceiveItem(receiver, loaded, error, type), null);
        }

        private System.Collections.IEnumerator OnReceiveItem(IReceiver receiver, bool isLoaded, string error, DataErrorType errorType)
        {
            // Results that arrive after an interrupt are ignored, leaving the receiver in the
            // in-flight list to be disposed.
            if (_isInterrupted)
            {
                yield break;
            }

            if (!String.IsNullOrEmpty(error))
            {
                Debug.LogWarning(error);
            }

            _receiversToDispose.Remove(receiver);
            _currentLoadingAmount--;
            
            if (isLoaded)
            {
                _currentAutoRetryAmount = 0;
                _receiversToRegister.Add(receiver);
            }
            else
            {
                _receiversToReload.Add(receiver);

                // Another failure is already being handled, and that run re-queues this receiver.
                if (_receiversToReload.Count > 1)
                {
                    yield break;
                }

                if (_errorsHandler == null)
                {
                    Debug.LogError("Unable to handle DLC loading error! Interrupting!");
                    _isInterrupted = true;
                    yield break;
                }

                // Example: 0 used of a maximum of 3 reads "Performing auto retry 1 of 3".
                var autoRetryDescr = String.Format("Performing auto retry {0} of {1}", _currentAutoRetryAmount + 1, _maxAutoRetryAmount);

                // Without network, each auto retry waits one second; once retries are used up, a
                // connection error is shown with a Retry choice.
                if (!AppSettings.NetworkReachable)
                {
                    if (_currentAutoRetryAmount >= _maxAutoRetryAmount)
                    {
                        yield return CoroutinesManager.Async(_errorsHandler.HandleError(DataLoadingType.Retry, DataErrorType.ConnectionError, null), null);
                    }
                    else
                    {
                        yield return new WaitForSeconds(1f);
                        _currentAutoRetryAmount++;
                        Debug.LogError(autoRetryDescr);
                    }
                }
                else
                {
                    if (_loadingType == DataLoadingType.Retry)
                    {
                        if (_currentAutoRetryAmount >= _maxAutoRetryAmount)
                        {
                            yield return CoroutinesManager.Async(_errorsHandler.HandleError(DataLoadingType.Retry, errorType, null), null);
                        }
                        else
                        {
                            _currentAutoRetryAmount++;
                            Debug.LogError(autoRetryDescr);
                        }
                    }
                    else if (_loadingType == DataLoadingType.RetryCancel)
                    {
                        // Internal errors skip auto retry and offer only Cancel, which interrupts
                        // the load.
                        if (errorType == DataErrorType.InternalHandlerError || errorType == DataErrorType.InternalFailError)
                        {
                            yield return CoroutinesManager.Async(_errorsHandler.HandleError(DataLoadingType.Cancel, errorType, () => _isInterrupted = true), null);
                        }
                        else
                        {
                            if (_currentAutoRetryAmount >= _maxAutoRetryAmount)
                            {
                                // The main action is null and the secondary one interrupts; the
                                // receivers are re-queued whichever is chosen.
                                yield return CoroutinesManager.Async(_errorsHandler.HandleError(errorType, null, () => _isInterrupted = true), null);
                            }
                            else
                            {
                                _currentAutoRetryAmount++;
                                Debug.LogError(autoRetryDescr);
                            }
                        }
                    }
                    else
                    {
                        _isInterrupted = true;
                    }
                }

                // Runs after every decision, even an interrupting one; the main loop then sees the
                // flag and stops instead of starting these receivers.
                foreach (IReceiver rec in _receiversToReload)
                {
                    _receiversToLoad.Enqueue(rec);
                }

                _receiversToReload.Clear();
            }
        }

        private System.Collections.IEnumerator AwaitFreeSlot()
        {
            while (_currentLoadingAmount > _MAX_PARALLEL_LOADING)
            {
                if (_isInterrupted)
                {
                    break;
                }

                UpdateLoadingProgress();

                if (_onUpdateCallback != null)
                {
                    _onUpdateCallback(Progress);
                }

                yield return new WaitForEndOfFrame();
            }
        }

        public void Interrupt()
        {
            _isInterrupted = true;
        }

        #region Errors Handling

        /// <summary>
        /// Supplied by the caller; the controller waits on each returned coroutine before
        /// re-queuing failed receivers, and the actions passed in set the interrupt flag when run.
        /// </summary>
        public interface IErrorBehaviourHandler
        {
            System.Collections.IEnumerator HandleError(DataLoadingType loadingType, DataErrorType errorType, Action onMainActionSelected);
            System.Collections.IEnumerator HandleError(DataErrorType errorType, Action onMainActionSelected, Action onSecondaryActionSelected);
        }
        #endregion
    }
}
