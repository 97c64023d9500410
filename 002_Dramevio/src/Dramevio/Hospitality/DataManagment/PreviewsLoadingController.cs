/*
 * Streams preview textures for registered resource keys into one shared dynamic NGUI atlas and
 * hands that atlas to the objects that depend on each key. Dependents call Register, then report
 * visibility with UpdateState. Each FixedUpdate picks unloaded items, with visible ones first, and
 * creates receivers for them while staying under four active or queued loads. Receivers are
 * started one at a time after a short random pause. When visible items need more room than is
 * free, loads for hidden items are dropped. Finished textures are queued and, at most every 1.5
 * seconds, packed into the atlas in one batch, which is then assigned to waiting dependents.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Resources;

namespace Dramevio.Hospitality.DataManagment
{
    public class PreviewsLoadingController : UnitySingleton<PreviewsLoadingController>
    {
        private class PreviewItem
        {
            public string key;
            public bool isRequested;
            public float releaseTime;
            public Texture2D preview;
            public ResourceReceiver receiver;
            public List<IDymanicAtlasDependent> dependecies;
        }

        private const float _MIN_AWAIT_DELTA = 0.2f;
        private const float _DISPLAY_DELAY = 1.5f;
        private const int _MAX_PARALLEL_LOADING = 4;
        private const string _ATLAS_NAME = "Dynamic Previews Atlas";

        /// <summary>
        /// Counts receivers that have been started and have not yet reported back or been disposed;
        /// together with the queue length it limits parallel loading.
        /// </summary>
        private int _currentPoolSize;
        /// <summary>
        /// Pause before the next queued receiver may start; it begins at the minimum and is then
        /// redrawn each time.
        /// </summary>
        private float _currentAwaitDelta;
        private float _lastDisplayTime;
        private float _lastReleaseTime;
        private UIAtlas _dynamicPreviews;

        private Dictionary<string, PreviewItem> _previewLoaders;
        private Queue<string> _displayQueue;

        private static bool _isFreezed;
        private List<PreviewItem> _receiveQueue;

        public UIAtlas CurrentAtlas { get { return _dynamicPreviews; } }
        public static bool IsFreezed
        {
            get
            {
                return _isFreezed;
            }
            set
            {
                // Only a change acts. Setting true disposes all receivers; setting false just lets
                // FixedUpdate run again, and items without a preview are picked up anew.
                if (_isFreezed != value)
                {
                    _isFreezed = value;
                    if(_isFreezed)
                    {
                        Instance.Freeze();
                    }
                }
            }
        }

        public static void Register(IDymanicAtlasDependent target, string resourceKey)
        {
            if (Instance._previewLoaders.ContainsKey(resourceKey))
            {
                var value = Instance._previewLoaders[resourceKey];
                value.dependecies.Add(target);
                // A late dependent of an already loaded preview gets the atlas at once instead of
                // waiting for the next display batch.
                if (value.preview != null)
                {
                    target.Atlas = Instance._dynamicPreviews;
                    target.IsLoaded = true;
                }
            }
            else
            {
                // New items start as not requested, so they are loaded only in spare slots until
                // UpdateState marks them visible.
                var value = new PreviewItem { key = resourceKey, dependecies = new List<IDymanicAtlasDependent> { target }, isRequested = false };
                Instance._previewLoaders.Add(resourceKey, value);
            }
        }

        public static void UpdateState(string resourceKey, bool isVisible)
        {
            if(!Instance._previewLoaders.ContainsKey(resourceKey))
            {
                Debug.LogWarning("Internal preview loader inconsistence!");
            }
            else
            {
                if (!isVisible)
                    Instance._previewLoaders[resourceKey].releaseTime = Time.time;
                Instance._previewLoaders[resourceKey].isRequested = isVisible;
            }
        }

        protected override void OnAwake()
        {
            _currentPoolSize = 0;
            _lastDisplayTime = 0f;
            _currentAwaitDelta = _MIN_AWAIT_DELTA;
            _receiveQueue = new List<PreviewItem>();
            _displayQueue = new Queue<string>();
            _dynamicPreviews = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
            _previewLoaders = new Dictionary<string, PreviewItem>();
        }

        private void Freeze()
        {
            // Receivers are disposed and their slots cleared without any callback, so these items
            // look unloaded once the controller is unfrozen.
            var allLoaders = _previewLoaders.Values.Where(v => v.receiver != null).ToList();
            foreach(var l in allLoaders)
            {
                l.receiver.Dispose();
                l.receiver = null;
            }

            _currentPoolSize = 0;
            _receiveQueue.Clear();
        }

        private void FixedUpdate()
        {
            if(IsFreezed)
            {
                return;
            }

            if (_lastReleaseTime + _currentAwaitDelta < Time.time && _receiveQueue.Count > 0)
            {
                var toReceive = _receiveQueue.First();
                if (toReceive.receiver != null)
                {
                    toReceive.receiver.Receive();
                }

                _receiveQueue.RemoveAt(0);

                _currentPoolSize++;
                // The next start waits between 0.1 and 0.5 seconds.
                _currentAwaitDelta = 0.4f * Random.value + 0.1f;
                _lastReleaseTime = Time.time;
            }

            // The display delay batches several arrivals into one atlas rebuild.
            if (_lastDisplayTime + _DISPLAY_DELAY < Time.time && _displayQueue.Count > 0)
            {
                SetAtlasToPreviews();
                _lastDisplayTime = Time.time;
            }

            // Sorting by the bool in descending order puts requested items first; the rest fill
            // any slots left over.
            var previewsToLoad = _previewLoaders.Values.Where(v => v.preview == null && v.receiver == null)
                                                       .OrderByDescending(v => v.isRequested)
                                                       .ToList();
            var requestedCount = previewsToLoad.Count(v => v.isRequested);
            
            // Example: 2 started and 1 queued leave 1 slot; with 3 requested items, 2 must be
            // released. The count can go negative, in which case nothing is spawned.
            var availableSlots = _MAX_PARALLEL_LOADING - _currentPoolSize - _receiveQueue.Count;
            var needToRelease = requestedCount - availableSlots;
            if (needToRelease > 0)
            {
                availableSlots = ReleaseNonViewable(availableSlots, needToRelease);
            }

            for (var i = 0; i < availableSlots && i < previewsToLoad.Count; i++)
            {
                SpawnPreviewReceiver(previewsToLoad, i);
            }
        }

        private void SpawnPreviewReceiver(List<PreviewItem> previewsToLoad, int i)
        {
            var res = AppResourcesManager.GetResourceDescriptor(previewsToLoad[i].key);
            // The receiver is only created here; Receive is called later from the queue in
            // FixedUpdate. The key is copied to a local so the callback sees this item's key.
            var p = previewsToLoad[i].receiver = new ResourceReceiver(res);
            var key = previewsToLoad[i].key;
            p.OnReceive += (bool isLoaded, string e, Dramevio.Common.Requests.Core.DataErrorType et) =>
            {
                OnPreviewReceived(isLoaded, key, e);
            };
            _receiveQueue.Add(previewsToLoad[i]);
        }

        private int ReleaseNonViewable(int availableSlots, int needToRelease)
        {
            var releasedAmount = 0;
            // Not-yet-started receivers at the end of the queue are dropped first, since they hold
            // no pool slot.
            for (var i = _receiveQueue.Count - 1; i >= 0 && needToRelease - i > 0; i--)
            {
                _receiveQueue[i].receiver = null;
                _receiveQueue.RemoveAt(i);
                availableSlots++;
                releasedAmount++;
            }
            needToRelease -= releasedAmount;

            if (needToRelease < 1)
            {
                return availableSlots;
            }

            // Only started loads of hidden items count, and the one hidden longest goes first.
            var toUnload = _previewLoaders.Values.Where(v => v.receiver != null && !v.isRequested && !_receiveQueue.Contains(v))
                                                 .OrderBy(v => v.releaseTime)
                                                 .ToList();

            for (var i = 0; i < toUnload.Count && i < needToRelease; i++)
            {
                toUnload[i].receiver.Dispose();
                toUnload[i].receiver = null;
                availableSlots++;
                // A disposed receiver never reports back, so its slot is returned here.
                _currentPoolSize--;
            }

            return availableSlots;
        }

        private void OnPreviewReceived(bool isLoaded, string key, string error)
        {
            var resourceManager = ResourceManager.Instance;
            if (!isLoaded)
            {
                if (!string.IsNullOrEmpty(error))
                {
                    Debug.Log("Preview loader net error - " + error);
                }
                _currentPoolSize--;
            }
            else
            {
                // A failed load clears the receiver and frees its slot, so the item is requested
                // again on a later frame.
                _previewLoaders[key].receiver.Register();
                // The texture is read back from ResourceManager by the same key once the receiver
                // has registered it.
                _previewLoaders[key].preview = resourceManager.GetResourceValue<Texture2D>(key);
                _previewLoaders[key].preview.name = key;

                _displayQueue.Enqueue(key);
                _currentPoolSize--;
            }

            // Clearing the receiver in both branches takes the item out of the loaded set. With a
            // preview set, it no longer passes the load filter.
            _previewLoaders[key].receiver = null;
        }

        private void SetAtlasToPreviews()
        {
            var textures = _previewLoaders.Values.Where(v => v.preview != null).Select(v => v.preview).ToArray();
            // The atlas is rebuilt only when the number of loaded textures differs from its sprite
            // count.
            if (_dynamicPreviews.spriteList.Count != textures.Length)
            {
                NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, _dynamicPreviews, textures, null);
                _dynamicPreviews.MarkAsChanged();
            }

            foreach (var key in _displayQueue)
            {
                var preview = _previewLoaders[key];
                foreach (var dependency in preview.dependecies)
                {
                    // The check skips dependents that already have this atlas; a dependent is
                    // marked loaded only once.
                    if (dependency.Atlas != _dynamicPreviews)
                    {
                        dependency.Atlas = _dynamicPreviews;
                        dependency.IsLoaded = true;
                    }
                }
            }
            _displayQueue.Clear();
        }
    }
}
