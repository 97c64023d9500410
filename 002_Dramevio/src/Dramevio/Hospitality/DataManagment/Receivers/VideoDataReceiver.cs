/*
 * Loads the "videogallery-data" JSON resource as video data and stores it on the App instance once
 * processed.
 */
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Hospitality.Common.VideoServices;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
    public class VideoDataReceiver : ResourceJsonReceiver<VideoDataResponse>
    {
        const string _VIDEO_GALLERY_RES_KEY = "videogallery-data";

        public VideoDataReceiver() : base(AppResourcesManager.GetResourceDescriptor(_VIDEO_GALLERY_RES_KEY))
        {
            OnProcessed += OnVideoDataLoaded;
        }

        private void OnVideoDataLoaded(VideoDataResponse videoData)
        {
            UnitySingleton<App>.Instance.VideoData = videoData;
        }
    }
}
