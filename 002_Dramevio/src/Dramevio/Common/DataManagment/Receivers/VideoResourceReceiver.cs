/*
 * Downloads a video at the user's chosen quality from the video host into a file under persistent
 * data and records it in the local database. The resource key joins the file name without
 * extension and the quality setting, so each quality is cached separately. The web URL is
 * videoHost, '/', VIDEO_SUFIX, a quality folder and the video path. The cache file path serves
 * both as the streaming target and as the recorded path, and keeps the web URL from the quality
 * folder on.
 */
using System.IO;
using Dramevio.Common.Requests.Resources;
using Dramevio.Core;
using UnityEngine;

using System.Text;

namespace Dramevio.Common.DataManagment.Receivers
{
    public class VideoResourceReceiver : ResourceReceiver
    {
        private static readonly string _VIDEO_HIGH_QUALITY_SUFIX = "high/";
        private static readonly string _VIDEO_MEDIUM_QUALITY_SUFIX = "medium/";
        private static readonly string _VIDEO_LOW_QUALITY_SUFIX = "low/";

        public VideoResourceReceiver(string videoUrl)
            : base(GetFileName(videoUrl) + AppSettings.Instance.UserSettings.VideoQuality, GetVideoWebUrl(videoUrl), ResourceType.Unsupported)
        {
            UnityEngine.Debug.Log("VideoResourceReceiver " + videoUrl);
            UnityEngine.Debug.Log("resourceName " + GetFileName(videoUrl) + AppSettings.Instance.UserSettings.VideoQuality);
            UnityEngine.Debug.Log("VideoWebUrl " + GetVideoWebUrl(videoUrl));
            // This is set after the base constructor because FileCachePath reads _descriptor.path,
            // which the base constructor creates.
            _streamingCachePath = FileCachePath;
            UnityEngine.Debug.Log("_streamingCachePath " + _streamingCachePath);
        }

        public static string GetVideoWebUrl(string videoUrl)
        {
            string result = string.Empty;
            string videoQualitySufix = ResolveVideoQualitySufix(AppSettings.Instance.UserSettings.VideoQuality);
            var sb = new StringBuilder(4);
            sb.Append(UnitySingleton<App>.Instance.ServerInfo.videoHost);
            sb.Append('/');
            sb.Append(AppSettings.Instance.VIDEO_SUFIX);
            sb.Append(videoQualitySufix);
            sb.Append(videoUrl);
            result = sb.ToString();
            return result;
        }

        private static string ResolveVideoQualitySufix(AppSettings.VideoQualities quality)
        {
            string result = string.Empty;
            switch (quality)
            {
                case AppSettings.VideoQualities.High:
                    result = _VIDEO_HIGH_QUALITY_SUFIX;
                    break;
                case AppSettings.VideoQualities.Medium:
                    result = _VIDEO_MEDIUM_QUALITY_SUFIX;
                    break;
                case AppSettings.VideoQualities.Low:
                    result = _VIDEO_LOW_QUALITY_SUFIX;
                    break;
                // Any unlisted quality value falls back to the high-quality folder.
                default:
                    result = _VIDEO_HIGH_QUALITY_SUFIX;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Points WWW reads at the fixed cache file instead of at the database record's path.
        /// </summary>
        protected override string GetWWWCachePath
        {
            get { return "file://" + FileCachePath; }
        }

        /// <summary>
        /// Writes no bytes itself and only records the fixed cache path, so the file must already
        /// exist there for IsCached to hold.
        /// </summary>
        protected override void SaveToCache(byte[] response)
        {
            var resourceDb = CreateResourceRecord(_descriptor.subversion);
            resourceDb.Path = FileCachePath;
            LocalDbManager.AddOrUpdateResource(new[] { resourceDb });
        }

        public string FileCachePath
        {
            get
            {
                return Application.persistentDataPath + AppSettings.Instance.MEDIA_SUFIX + "Videos/" + GetRelativePath();
            }
        }

        /// <summary>
        /// Finds '/&lt;quality&gt;/' in the web URL ignoring case and keeps the rest from the
        /// quality folder on: '.../videos/medium/ep1/clip.mp4' at Medium gives
        /// 'medium/ep1/clip.mp4'. With no match, IndexOf returns -1, the +1 makes 0, and the whole
        /// URL is kept.
        /// </summary>
        private string GetRelativePath()
        {
            string result = string.Empty;
            if (string.IsNullOrEmpty(_descriptor.path))
            {
                return result;
            }
            string path = AppSettings.Instance.UserSettings.VideoQuality.ToString().ToLower();
            int index = _descriptor.path.IndexOf("/" + path + "/", System.StringComparison.OrdinalIgnoreCase)+1;
            result = _descriptor.path.Substring(index, _descriptor.path.Length - index);
            return result;
        }

        /// <summary>
        /// Only the last extension is dropped: 'ep1.part.mp4' gives 'ep1.part'.
        /// </summary>
        private static string GetFileName(string videoUrl)
        {
            string fileName = Path.GetFileName(videoUrl);
            if (fileName.Contains("."))
                fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
            return fileName;
        }
    }
}
