/*
 * Holds the video data payload: gallery categories and a dictionary of video entries keyed by
 * string, each part paired with a timestamp string. VideoLoader looks up entries in videos by a
 * minigame's key.
 */
namespace Dramevio.Hospitality.Common.VideoServices
{
    using Dramevio.Common.Requests.Core;
    using System.Collections.Generic;

    public class VideoDataResponse : DataResponse
    {
        public VideoGalleryData[] videoGallery;

        public string videoGalleryTimestamp;

        public Dictionary<string, VideoData> videos;

        public string videosTimestamp;

        public class VideoData
        {
            public string videoId { get; set; }

            public int maxPoints { get; set; }

            public string quizID { get; set; }

            public string url { get; set; }

            /// <summary>
            /// VideoLoader sets this to the video receiver's cache path once a load succeeds.
            /// </summary>
            public string CacheUrl { get; set; }

            public string name { get; set; }

            public string image { get; set; }

            public string subtitles { get; set; }
        }

        public class VideoGalleryData
        {
            public string categoryId { get; set; }

            public string name { get; set; }

            public string[] videos;
        }
    }
}
