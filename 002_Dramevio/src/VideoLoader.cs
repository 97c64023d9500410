/*
 * Prepares a video minigame's video. It shows the splash screen and a cancelable progress bar, and
 * resolves the video entry from App.Instance.VideoData by the minigame's key. It then loads
 * subtitles, and the video file if the user setting asks, through AppDataProvider.Load. Every exit
 * path ends the progress bar, hides the splash and reports the result to the optional callback.
 */
using Game.Scenario.Tasks;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;
using System;
using System.Collections;
using System.Collections.Generic;

public class VideoLoader
{
    public IEnumerator LoadVideo(AppDataProvider dataProvider, VideoPlayMinigame videoMinigame, Action<bool> callback = null)
    {
        bool success = true;

        // Combines results with AND, so any failed step leaves success false.
        Action<bool> loadingCallback = result =>
        {
            success = success && result;
        };

        yield return CoroutinesManager.Instance.StartCoroutine(SystemUIScene.Instance.ShowSplashScreen(false));
        dataProvider.BeginLoadingProgress(true);
        {
            List<IReceiver> receivers = new List<IReceiver>(2);

            //Checking whether video gallery is loaded
            if (App.Instance.VideoData != null)
            {
                // TryGetValue writes null to video when the key is missing. If VideoData is null,
                // the lookup is skipped and the check below sees whatever video the minigame
                // already held.
                App.Instance.VideoData.videos.TryGetValue(videoMinigame.videoKey, out videoMinigame.video);
            }

            //If video gallery is not loaded - fatal
            if (videoMinigame.video == null)
            {
                UnityEngine.Debug.LogError("Video gallery resource not loaded!");
                dataProvider.EndLoadingProgress();
                SystemUIScene.Instance.HideSplashScreen();
                if (callback != null)
                {
                    callback(false);
                }

                yield break;
            }

            var subtitlesRequest = new SubtitlesReceiver(AppSettings.Instance.UserSettings.Language.ToString(), (model) =>
            {
                videoMinigame.subtitles = model;
            }, new [] { videoMinigame.video.subtitles });
            
            // Stores the dictionary key on the entry.
            videoMinigame.video.videoId = videoMinigame.videoKey;

            receivers.Add(subtitlesRequest);

            // Created even when not queued, because its FileCachePath is read after a successful
            // load.
            var videoReciever = new VideoResourceReceiver(videoMinigame.video.url);
            // The video file is queued only when PreLoadVideo is on. The load below gives this
            // single step the whole bar (progress value 1), uses RetryCancel and shows the speed
            // label.
            if (AppSettings.Instance.UserSettings.PreLoadVideo)
            {
                receivers.Add(videoReciever);
            }

            //Starting to load resources
            yield return
                CoroutinesManager.Instance.StartCoroutine(dataProvider.Load(receivers,1,DataLoadingType.RetryCancel,loadingCallback,true));

            //If loaded succesfully - cache video url
            if (success)
            {
                videoMinigame.video.CacheUrl = videoReciever.FileCachePath;
            }
        }
        dataProvider.EndLoadingProgress();
        SystemUIScene.Instance.HideSplashScreen();
        if (callback != null)
        {
            callback(success);
        }
    }
}
