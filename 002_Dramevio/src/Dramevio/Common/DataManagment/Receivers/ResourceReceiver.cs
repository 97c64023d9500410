/*
 * Fetches one resource described by a manifest entry and turns it into a Resource that Register
 * hands to the ResourceManager. The constructor picks the source once: a file in streaming assets,
 * a remote media URL when DLC is on, a Resources.Load path otherwise, or an undefined state for a
 * null descriptor. ReceiveInternal dispatches on that state. For downloads, Initialize swaps the
 * URL for the local cache file on a valid cache hit, and the success handler writes new data to
 * disk and the local database before building a texture, text, audio clip or asset-bundle prefab.
 * Dispose aborts and nulls the request, which the coroutines check before reporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Core;
using Dramevio.Common.Requests.Resources;
using Dramevio.Common.Resources;
using Dramevio.Core;
using UnityEngine;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class ResourceReceiver : BaseReceiver
    {
        public const string ASSET_EXTENSION = ".prefab";
        protected Resource _resource;
        private ResourceRequest _request;
        private string _resourceName;

        /// <summary>
        /// Set by the constructor and moved to Initialized once the download request exists; a
        /// receiver still in Created builds its request on the first ReceiveInternal.
        /// </summary>
        private State _state;
        /// <summary>
        /// When set, an uncached download is created with this path and the stored ETag instead of
        /// as a plain URL request.
        /// </summary>
        protected string _streamingCachePath;
        private enum State
        {
            Undefined,
            Created,
            FromStreamingAssets,
            Local,
            Initialized
        }

        /// <summary>
        /// The descriptor's path is rewritten in place: to the full media URL in the constructor,
        /// and to a file URL when Initialize finds a valid cache entry.
        /// </summary>
        protected readonly ResourceDescriptor _descriptor;

        public ResourceReceiver(ResourceDescriptor descriptor) : base(false)
        {
            // A null descriptor leaves the receiver Undefined, so ReceiveInternal reports it as
            // missing from the manifest instead of failing here.
            if (descriptor == null)
            {
                _state = State.Undefined;
                return;
            }
            _descriptor = descriptor;
            _resourceName = descriptor.key;
            if (AppSettings.Instance.USE_DLC)
            {
                // With DLC on, a bundled copy in streaming assets wins over downloading; otherwise
                // the relative path becomes mediaHost + MEDIA_SUFIX + path.
                if (DramevioFileUtils.FileExistsInStreamingAssets(_descriptor.path))
                {
                    _state = State.FromStreamingAssets;
                    return;
                }
                _descriptor.path = UnitySingleton<App>.Instance.ServerInfo.mediaHost + AppSettings.Instance.MEDIA_SUFIX + _descriptor.path;
                _state = State.Created;
                return;
            }
            // With DLC off, the descriptor path is used as a Resources.Load path.
            _state = State.Local;
        }

        /// <summary>
        /// The descriptor gets subversion 0, so IsCached matches only a stored record with
        /// subversion 0, and the receiver always starts in Created.
        /// </summary>
        protected ResourceReceiver(string resourceName, string path, ResourceType type, string streamingPath = null) :
            base(false)
        {
            _streamingCachePath = streamingPath;
            _resourceName = resourceName;
            _descriptor = new ResourceDescriptor(resourceName, path, type, 0);
            _state = State.Created;
        }

        public static List<IReceiver> CreateResourceRecievers(List<ResourceDescriptor> descr)
        {
            // Receivers are only created here, not started; each keeps the state that its own
            // descriptor selects.
            return descr.Select(descrip => new ResourceReceiver(descrip) as IReceiver).ToList();
        }

        /// <summary>
        /// Progress and DownloadedBytes read 0 before Initialize creates the request, after Dispose
        /// clears it, and for streaming-asset and local sources, which never create one.
        /// </summary>
        public override float Progress
        {
            get
            {
                if (_request == null) return 0;
                return _request.Progress;
            }
        }

        public override int DownloadedBytes
        {
            get
            {
                if (_request == null) return 0;
                return _request.Downloaded;
            }
        }

        /// <summary>
        /// Comes from the local database record for this resource name, or null when there is none;
        /// Initialize passes it along with the streaming cache path.
        /// </summary>
        public string ETag
        {
            get
            {
                var res = LocalDbManager.GetResource(_resourceName);
                if (res == null) return null;
                return res.ETag;
            }
        }

        /// <summary>
        /// Cached means the database has a record, its file still exists, and its subversion is
        /// non-negative and equal to the descriptor's. A record at subversion 3 with the file
        /// present matches descriptor subversion 3 but not 4, which forces a new download. The -1
        /// stored after a failed streaming download never matches.
        /// </summary>
        public virtual bool IsCached
        {
            get
            {
                var res = LocalDbManager.GetResource(_resourceName);
                return res != null && File.Exists(res.Path) && res.Subversion >= 0 && res.Subversion == _descriptor.subversion;
            }
        }

        /// <summary>
        /// Reads the database record's path without a null check, so it needs an existing record.
        /// The audio path relies on the success handler saving uncached data before it starts the
        /// audio coroutine.
        /// </summary>
        protected virtual string GetWWWCachePath
        {
            get
            {
                var res = LocalDbManager.GetResource(_resourceName);
                return "file://" + res.Path;
            }
        }

        /// <summary>
        /// On a cache hit the request points at the local file URL; otherwise it keeps the remote
        /// URL and becomes a streaming request when a streaming cache path is set.
        /// </summary>
        private void Initialize()
        {
            _descriptor.path = !IsCached ? _descriptor.path : GetWWWCachePath;
            if (!IsCached && !String.IsNullOrEmpty(_streamingCachePath))
            {
                _request = new ResourceRequest(_descriptor.path, _streamingCachePath, ETag);
            }
            else
            {
                _request = new ResourceRequest(_descriptor.path);
            }
            
            // Both outcomes go to OnResourceLoaded. Moving to Initialized makes a later
            // ReceiveInternal re-execute this request instead of building and wiring another one.
            _request.OnResponseSuccess += (o, e) => OnResourceLoaded(true);
            _request.OnResponseFailure += (o, e) => OnResourceLoaded(false);

            _state = State.Initialized;
        }

        private void OnResourceLoaded(bool isSuccess)
        {
            // Uncached bytes are written to disk first so the audio loader can read the cached
            // file. Audio and asset bundles finish in coroutines that fire their own callback;
            // texture, text and other types are built from the HTTP response at once.
            if (isSuccess)
            {
                if (!IsCached)
                    SaveToCache(_request.Data);
                if (_descriptor.type == ResourceType.Audio)
                {
                    CoroutinesManager.Async(LoadAudioDataThroughWww(), null);
                }
                else if (_descriptor.type == ResourceType.Object)
                {
                    CoroutinesManager.Async(LoadUnityObject(_request.Data), null);
                }
                else
                {
                    _resource = CreateResource(_request.HttpResponse);
                    FireOnReceive(true, string.Empty);
                }

                return;
            }
            // A failed streaming download is still recorded, with subversion -1 and the request's
            // ETag; IsCached rejects that record, so the next attempt downloads again.
            if (_request.IsStreaming)
            {
                var resourceDb = CreateResourceRecord(-1);
                LocalDbManager.AddOrUpdateResource(new[] { resourceDb });
            }
            FireOnReceive(false, _request.Error);
        }

        /// <summary>
        /// Loads a bundle from raw bytes and picks the prefab named after the descriptor's file.
        /// After each wait it checks whether Dispose cleared the request; streaming-asset loads
        /// have no request and are exempt. If cleared, it unloads the bundle and reports nothing.
        /// </summary>
        private IEnumerator LoadUnityObject(byte[] data)
        {
            AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromMemoryAsync(data);
            yield return bundleRequest;

            yield return new WaitForEndOfFrame();

            AssetBundle bundle = bundleRequest.assetBundle;
            if (bundle == null)
            {
                // A null bundle is reported only while the receiver is still live.
                if (_request != null || _state == State.FromStreamingAssets)
                    FireOnReceive(false, "Can't load asset bundle from " + _descriptor.path);
                yield break;
            }

			if (_request==null && _state!=State.FromStreamingAssets)
			{
				bundle.Unload(true);
				yield break;
			}
            // The last extension is dropped, so a path ending in 'Intro.bundle' gives 'Intro',
            // which is matched against asset names ending in 'intro.prefab'.
            string filename = Path.GetFileName(_descriptor.path);
            if (filename.Contains("."))
                filename = filename.Substring(0, filename.LastIndexOf('.'));
            string assetName = GetAppropriateAssetName(filename, bundle);
            if (assetName == null)
            {
                bundle.Unload(true);
                FireOnReceive(false, "Can't load " + filename + " from " + _descriptor.path);
                yield break;
            }
            filename = assetName;
            AssetBundleRequest request = bundle.LoadAssetAsync<GameObject>(filename);

            yield return request;
            yield return new WaitForEndOfFrame();

            if (_request == null && _state != State.FromStreamingAssets)
            {
                bundle.Unload(true);
                yield break;
            }

            if (request.asset == null)
            {
                FireOnReceive(false, "Can't load " + filename + " from " + _descriptor.path);
            }
            else
            {
                _resource = Resource.CreateResource(_resourceName, request.asset);
                // The bundle stays loaded while the prefab is in use; disposing the resource
                // unloads it with false, which keeps objects already loaded from it.
                _resource.OnDispose += _ => bundle.Unload(false);
                FireOnReceive(true, String.Empty);
            }
        }

        /// <summary>
        /// Reads the clip from the cached file through WWW rather than from the HTTP bytes; a
        /// disposed receiver unloads the clip's audio data and does not report.
        /// </summary>
        private IEnumerator LoadAudioDataThroughWww()
        {
            WWW audioLoader = new WWW(GetWWWCachePath);
            yield return audioLoader;
            if (_request == null && _state != State.FromStreamingAssets)
            {
                audioLoader.GetAudioClip().UnloadAudioData();
                yield break;
            }

            if (!String.IsNullOrEmpty(audioLoader.error))
            {
                FireOnReceive(false, "Internal audio loader error! Check cache settings!");
            }
            else
            {
                _resource = Resource.CreateResource(_resourceName, audioLoader.GetAudioClip(true));
                FireOnReceive(true, string.Empty);
            }
        }

        /// <summary>
        /// Texture and text are decoded from the response body; any other type stores only the
        /// descriptor path, which is whatever URL Initialize left there.
        /// </summary>
        protected virtual Resource CreateResource(HTTPResponse response)
        {
            switch (_descriptor.type)
            {
                case ResourceType.Texture:
                    return Resource.CreateResource(_resourceName, response.DataAsTexture2D);
                case ResourceType.Text:
                    return Resource.CreateResource(_resourceName, response.DataAsText);
                default:
                    return Resource.CreateResource(_resourceName, _descriptor.path);
            }
        }

        /// <summary>
        /// The file path is the persistent data path plus UrlToPath of the current descriptor path.
        /// It reads the request's ETag, so it is called only while a request exists.
        /// </summary>
        protected DbTableModelResources CreateResourceRecord(int subversion)
        {
            string path = DramevioFileUtils.PersistentDataPath + UrlToPath(_descriptor.path);
            var resourceDb = new DbTableModelResources
            {
                Key = _resourceName,
                Path = path,
                Subversion = subversion,
                ETag = _request.ETag
            };
            return resourceDb;
        }

        /// <summary>
        /// Any earlier cache file for this key is deleted before the new one is written.
        /// Unsupported types skip the file write but still get a database record.
        /// </summary>
        protected virtual void SaveToCache(byte[] data)
        {
            var resourceDb = CreateResourceRecord(_descriptor.subversion);
            var res = LocalDbManager.GetResource(_resourceName);
            Debug.Log("SaveToCache");
            if (res == null)
                Debug.Log("res.Path empty");
            else
                Debug.Log("res.Path " + res.Path);
            Debug.Log("resourcesDb.Path " + resourceDb.Path);

            if (_descriptor.type!=ResourceType.Unsupported)
                GenerateNewFile(res != null ? res.Path : string.Empty, resourceDb.Path, data);

            LocalDbManager.AddOrUpdateResource(new[] { resourceDb });
        }

        /// <summary>
        /// Matching ignores case: the first bundle asset name ending in '&lt;name&gt;.prefab' is
        /// returned in lower case, or null when none matches.
        /// </summary>
        private string GetAppropriateAssetName(string name, AssetBundle bundle)
        {
            string lowerName = name.ToLower() + ASSET_EXTENSION;
            var names = bundle.GetAllAssetNames().Select(n=>n.ToLower()).ToList();
            var suitable = names.Find(n=>n.EndsWith(lowerName));
            return suitable;
        }

        /// <summary>
        /// Creates the target directory if needed and overwrites any existing file through
        /// FileMode.Create; an empty old path matches no file, so nothing is deleted.
        /// </summary>
        protected void GenerateNewFile(string oldFilePath, string path, Byte[] data)
        {
            if (File.Exists(oldFilePath))
                File.Delete(oldFilePath);

            Directory.CreateDirectory(Path.GetDirectoryName(path));

            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(data, 0, data.Length);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// The state checks run in order, and only Created builds a new request; Initialized
        /// re-executes the existing one.
        /// </summary>
        protected override void ReceiveInternal()
        {
            if (_state == State.Undefined)
            {
                FireOnReceive(false, _resourceName+" not presented in the manifest!");
                return;
            }
            if (_state == State.FromStreamingAssets)
            {
                CoroutinesManager.Async(ReceiveStreamingAssetsResource(), null);
                return;
            }
            if (_state == State.Local)
            {
                ReceiveLocalResource();
                return;
            }
            if (_state == State.Created) Initialize();
            _request.Execute();
        }

        private void ReceiveLocalResource()
        {
            // A path that Resources.Load cannot find yields a null asset, which is wrapped and
            // reported in the same way.
            UnityEngine.Object asset = UnityEngine.Resources.Load(_descriptor.path);
            _resource = Resource.CreateResource(_resourceName, asset);
            Debug.Log(string.Format("Loaded asset at path {0} is {1}", _descriptor.path, asset));
            FireOnReceive(true, string.Empty);
        }

        /// <summary>
        /// Loads the bundled file through the streaming-assets WWW URL and treats it as an asset
        /// bundle whatever the descriptor type is.
        /// </summary>
        private IEnumerator ReceiveStreamingAssetsResource()
        {
            WWW resourceLoader = new WWW(DramevioFileUtils.StreamingAssetsPathWWW + "/" + _descriptor.path);
            yield return resourceLoader;
            if (!string.IsNullOrEmpty(resourceLoader.error))
            {
                FireOnReceive(false, "Internal loader error! Check cache settings!");
            }
            else
            {
                yield return CoroutinesManager.Async(LoadUnityObject(resourceLoader.bytes), null);
            }
        }

        /// <summary>
        /// Clearing _request is the signal the coroutines check, so they unload what they loaded
        /// and stay silent.
        /// </summary>
        public override void Dispose()
        {
            if (_request != null && _request.State == RequestState.Running)
            {
                _request.Abort();
            }
            _request = null;
            if (_resource != null) _resource.Dispose();
        }

        /// <summary>
        /// Does nothing until a successful load has produced a resource.
        /// </summary>
        public override void Register()
        {
            if (_resource == null) return;
            UnitySingleton<ResourceManager>.Instance.RegisterResource(_resource);
        }

        /// <summary>
        /// There are three cases, where S is MEDIA_SUFIX: a URL containing S keeps everything from
        /// S onward, so host + S + 'a/b.png' gives S + 'a/b.png'; a streaming-assets path has its
        /// prefix replaced by S; any other URL keeps only its URI path.
        /// </summary>
        private static string UrlToPath(string url)
        {
            string Path = url;
            if (url.Contains(AppSettings.Instance.MEDIA_SUFIX))
            {
                int index = url.IndexOf(AppSettings.Instance.MEDIA_SUFIX);
                if (index > -1)
                    Path = url.Substring(index, url.Length - index);
            }
            else if (url.Contains(DramevioFileUtils.StreamingAssetsPath + "/"))
            {
                Path = url.Replace(DramevioFileUtils.StreamingAssetsPath + "/",AppSettings.Instance.MEDIA_SUFIX);
            }
            else
            {
                var uriBuilder = new UriBuilder(url);
                Path = uriBuilder.Path;
            }
            return Path;
        }
    }
}
