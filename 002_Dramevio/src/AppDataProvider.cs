/*
 * Drives the loading screen for scene transitions. LoadScene runs a fixed sequence of Load steps,
 * and each step hands its receivers to a new DataLoadingController and maps that step's progress
 * onto a slice of the shared download bar. BeginLoadingProgress resets the bar offsets and hooks
 * the cancel button, and EndLoadingProgress undoes both; LoadScene only calls the first. When
 * speed display is requested and uncached resources must be downloaded, byte updates feed a small
 * averaging buffer shown as a speed label.
 */
using AppNavigationService;
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Core;
using Dramevio.Core.AppStrings;
using Dramevio.Hospitality.DataManagment;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using Dramevio.Hospitality.Lessons.Modules;
using Dramevio.Hospitality.Lessons.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppDataProvider
{
    #region Const

    /// <summary>
    /// Together these size the speed-averaging buffer: floor(2.5 / 0.2) gives 12 slots.
    /// _CALC_SPEED_TIMER is also the number of seconds each byte update is taken to cover when
    /// converting to KB/s.
    /// </summary>
    private const float _SPEED_CALCULATION_INTERVAL = 2.5f;
    private const float _CALC_SPEED_TIMER = 0.2f;
    private const float _SPID_UPDATE_INTERVAL_MINUTES = 1440;
    private const float _CONTENTMAP_UPDATE_INTERVAL_MINUTES = 1440;

    /// <summary>
    /// Relative shares of the progress bar for each loading step. ProgressWeight sums the shares a
    /// scene type uses, and each Load call divides its step's share by that total.
    /// </summary>
    private const int _SPID_LOAD_WEIGHT = 1;
    private const int _CONTENT_MAP_LOAD_WEIGHT = 1;
    private const int _MANIFEST_LOAD_WEIGHT = 1;
    private const int _LESSONS_SETTINGS_LOAD_WEIGHT = 1;
    private const int _APPSTRUCTURE_LOAD_WEIGHT = 1;
    private const int _VIDEO_GALLERY_LOAD_WEIGHT = 5;
    private const int _LESSON_LOAD_WEIGHT = 1;
    private const int _DEPENDENCIES_LOAD_WEIGHT = 5;
    private const int _INVENTORY_LOAD_WEIGHT = 1;
    private const int _STRINGS_LOAD_WEIGHT = 2;
    private const int _RESOURCE_LOAD_WEIGHT = 18;

    #endregion

    #region Field

    /// <summary>
    /// Slot in _averageSpeed that the next byte update overwrites; LoadScene resets it to 0.
    /// </summary>
    private int _speedIndex;

    private int _maxSpeedListCount;

    /// <summary>
    /// Recent speed samples in KB/s, averaged for display. LoadScene recreates it with one zero
    /// slot, and it grows up to _maxSpeedListCount entries.
    /// </summary>
    private List<float> _averageSpeed;

    /// <summary>
    /// Bar position where the running step's slice begins.
    /// </summary>
    private float _currentDownloadOffset;

    /// <summary>
    /// Slice size of the most recent step, added into _currentDownloadOffset when the next step
    /// starts.
    /// </summary>
    private float _nextDownloadOffset;

    /// <summary>
    /// Cancel handler passed to BeginLoadingProgress, kept so EndLoadingProgress can unsubscribe
    /// the same delegate.
    /// </summary>
    private SystemUIScene.ClickEvent _externalCancelLogic;

    #region privateOrProtectedFields

    private DataLoadingController _currentDataLoadingController;

    #endregion

    #endregion

    /// <summary>
    /// Write-only. It toggles the cancel button's visibility without touching its click
    /// subscriptions.
    /// </summary>
    public bool CanBeCanceled
    {
        set { SystemUIScene.CancelButton.SetActive(value); }
    }

    #region Methods

    #region InternalMethods

    /// <summary>
    /// Every scene pays 3 for SPID, content map and manifest. A lobby adds 1+1+5+18 for a total of
    /// 28, a game root adds 1+5+5+1+18 for 33, and any other scene type stays at 3.
    /// </summary>
    private float ProgressWeight(HKAppScene scene)
    {
        int weight = _SPID_LOAD_WEIGHT + _CONTENT_MAP_LOAD_WEIGHT + _MANIFEST_LOAD_WEIGHT;
        if (scene is AppLobbyScene)
        {
            weight += (int) (_LESSONS_SETTINGS_LOAD_WEIGHT + _APPSTRUCTURE_LOAD_WEIGHT +
                             _VIDEO_GALLERY_LOAD_WEIGHT + _RESOURCE_LOAD_WEIGHT);
        }
        else if (scene is AppGameRootScene)
        {
            weight += (int) (_LESSON_LOAD_WEIGHT + _DEPENDENCIES_LOAD_WEIGHT + _VIDEO_GALLERY_LOAD_WEIGHT +
                             _INVENTORY_LOAD_WEIGHT + _RESOURCE_LOAD_WEIGHT);
        }

        return weight;
    }

    private bool isSPIDInfoNeedToLoad
    {
        get
        {
            return App.Instance.SpidInfo == null ||
                   App.Instance.SpidInfo.receiveTime > DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(_SPID_UPDATE_INTERVAL_MINUTES));
        }
    }

    private bool isContentMapNeedToLoad
    {
        get
        {
            return AppSettings.Instance.UserSettings.ContentVersionResponse == null ||
                   AppSettings.Instance.UserSettings.ContentVersionResponse.receiveTime > DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(_CONTENTMAP_UPDATE_INTERVAL_MINUTES));
        }
    }

    /// <summary>
    /// Cancel action LoadScene registers: it navigates back through the navigation service, passing
    /// true.
    /// </summary>
    private void InterruptSceneLoad()
    {
        NavigationService.Instance.GoBack(true);
    }

    /// <summary>
    /// Never finishes and yields once per frame, so a LoadScene that yields it stops at that point
    /// and later steps never run.
    /// </summary>
    private IEnumerator Fatal()
    {
        while (true)
        {
            yield return null;
        }
    }

    #endregion

    #region LoadSceneMethods

    public IEnumerator LoadScene(HKAppScene scene, bool cancelable = false)
    {
        // 12 with the current constants; this sizes the ring of speed samples.
        _maxSpeedListCount = (int) Math.Floor(_SPEED_CALCULATION_INTERVAL / _CALC_SPEED_TIMER);
        _speedIndex = 0;

        BeginLoadingProgress(cancelable, InterruptSceneLoad);

        _averageSpeed = new List<float> {0};

        bool isSuccess = true;
        var totalProgress = ProgressWeight(scene);

        yield return CoroutinesManager.Instance.StartCoroutine(
            Load(new List<IReceiver> {new SpidInfoReceiver()}, _SPID_LOAD_WEIGHT/totalProgress, DataLoadingType.Retry,
                (success) =>
                {
                    isSuccess = isSuccess && success;
                }));

        // SPID and app version must both succeed before anything else loads.
        if (!isSuccess)
        {
            yield return scene.StartCoroutine(Fatal());
        }

        yield return CoroutinesManager.Instance.StartCoroutine(
            Load(new List<IReceiver> {new AppVersionReceiver()}, _SPID_LOAD_WEIGHT/totalProgress, DataLoadingType.Retry,
                (success) =>
                {
                    isSuccess = isSuccess && success;
                }));

        if (!isSuccess)
        {
            yield return scene.StartCoroutine(Fatal());
        }

        bool isCacheReloaded = false;
        yield return CoroutinesManager.Instance.StartCoroutine(
            Load(new List<IReceiver> { new ResourceManifestReceiver() }, _MANIFEST_LOAD_WEIGHT / totalProgress, DataLoadingType.Retry, (success) =>
            {
                // A false result is read as a cache reload, not an error, so isSuccess is left
                // untouched and the coroutine ends below without reaching the fatal stall.
                isCacheReloaded = !success;
            }
            ));

        //if cache was reloaded - stop loading
        if (isCacheReloaded)
        {
            yield break;
        }

        // The start scene loads only its strings, with the second LocalizationReceiver argument
        // true, unlike the other scenes. A failure here is acted on only by the final check.
        if (scene is AppStartScene)
        {
            List<IReceiver> resources = new List<IReceiver>
            {
                new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), true, scene.GetStringsDependencies.ToArray()),
            };

            yield return CoroutinesManager.Instance.StartCoroutine(
                Load(resources, _STRINGS_LOAD_WEIGHT/totalProgress, DataLoadingType.Retry, (success) =>
                                                                 {
                                                                     isSuccess = isSuccess && success;
                                                                 }));
        }

        // The lobby loads lesson settings alone first and stops on failure. It then loads strings,
        // app structure, video data and the scene's resources in a single step.
        if (scene is AppLobbyScene)
        {
            yield return CoroutinesManager.Instance.StartCoroutine(
                Load(new List<IReceiver> { new LessonsSettingsReceiver() }, _LESSONS_SETTINGS_LOAD_WEIGHT / totalProgress, DataLoadingType.Retry, (success) =>
                {
                    isSuccess = isSuccess && success;
                }));

            if (!isSuccess)
            {
                yield return scene.StartCoroutine(Fatal());
            }

            List<IReceiver> resources = new List<IReceiver>
            {
                new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), false, scene.GetStringsDependencies.ToArray()),
                new AppStructureReceiver(),
                new VideoDataReceiver(),
            };
            // Resource names from the scene are mapped to descriptors, and one receiver list is
            // built from them.
            resources.AddRange(ResourceReceiver.CreateResourceRecievers(scene.GetResourceDependencies().Select(AppResourcesManager.GetResourceDescriptor).ToList()));

            yield return CoroutinesManager.Instance.StartCoroutine(
                Load(resources, (_APPSTRUCTURE_LOAD_WEIGHT + _VIDEO_GALLERY_LOAD_WEIGHT + _RESOURCE_LOAD_WEIGHT + _STRINGS_LOAD_WEIGHT)/totalProgress, DataLoadingType.Retry, (success) =>
                                                                 {
                                                                     isSuccess = isSuccess && success;
                                                                 }));
        }

        if (scene is AppGameRootScene)
        {
            AppGameRootScene gameScene = scene as AppGameRootScene;
            List<IReceiver> recievers =
                new List<IReceiver>
                {
                    new VideoDataReceiver(),
                    new InventoryModelReceiver()
                };
            // With lesson data, the lesson behaviour is fetched by id as part of this step.
            // Without it, common strings load at once and the behaviour is filled from the
            // LessonContainer carried in the navigation context.
            if (gameScene.LessonData != null)
            {
                recievers.Add(new LessonBehaviourReceiver(gameScene, gameScene.LessonData.Id));
            }
            else
            {
                App.LoadCommonLocalization();
                gameScene.CurrentLessonBehaviour.SetSerialized(gameScene.Context.GetParam<LessonContainer>());
            }

            // Video data, inventory and any lesson behaviour must succeed before strings and
            // resources are requested.
            yield return CoroutinesManager.Instance.StartCoroutine(
                Load(recievers, (_VIDEO_GALLERY_LOAD_WEIGHT + _INVENTORY_LOAD_WEIGHT + _LESSON_LOAD_WEIGHT)/totalProgress, DataLoadingType.Retry, (success) =>
                                                                 {
                                                                     isSuccess = isSuccess && success;
                                                                 }));

            if (!isSuccess)
            {
                yield return scene.StartCoroutine(Fatal());
            }

            List<IReceiver> resources = new List<IReceiver>
            {
                new LocalizationReceiver(AppSettings.Instance.UserSettings.Language.ToString(), false, scene.GetStringsDependencies.ToArray()),
            };

            resources.AddRange(ResourceReceiver.CreateResourceRecievers(scene.GetResourceDependencies().Select(AppResourcesManager.GetResourceDescriptor).ToList()));

            // Only this last step passes showSpeed, so the speed label appears just for the game
            // root's resource downloads.
            yield return
                CoroutinesManager.Instance.StartCoroutine(
                    Load(resources, (_STRINGS_LOAD_WEIGHT + _RESOURCE_LOAD_WEIGHT) / totalProgress, DataLoadingType.Retry, (success) =>
                    {
                        isSuccess = isSuccess && success;
                    }, true));
        }

        // Catches failures of steps that had no check of their own, such as the start scene's
        // strings and the lobby's final step.
        if (!isSuccess)
        {
            yield return scene.StartCoroutine(Fatal());
        }
    }

    /// <summary>
    /// progressValue is this step's fraction of the whole bar: the controller's progress is scaled
    /// by it and shifted by the offset of earlier steps. The callback receives the controller's
    /// reported result, or true if the controller never reports one.
    /// </summary>
    public IEnumerator Load(List<IReceiver> receivers, float progressValue, DataLoadingType loadingType,
        Action<bool> callback, bool showSpeed = false, bool showErrors = true)
    {
        // Speed is tracked only when DLC use is on and at least one resource receiver is not yet
        // cached. A list with no ResourceReceiver gives false.
        bool isDownloadNeeded = AppSettings.Instance.USE_DLC && receivers.Any(rec => rec is ResourceReceiver && !((ResourceReceiver) rec).IsCached);

        // Clears a speed label left over from an earlier step.
        SystemUIScene.DownloadBar.Info = String.Empty;

        bool isSuccess = true;
        UpdateDownloadingOffset(progressValue);
        // Kept in a field so the cancel button can interrupt whichever step is running.
        // Without an error handler the controller gives up on the first error, so no box is shown.
        _currentDataLoadingController = new DataLoadingController(receivers, showErrors ? ErrorHandlerAdapter.Instance : null,
            (progress) =>
            {
                SystemUIScene.DownloadBar.Progress = progress*progressValue + _currentDownloadOffset;
            }, (success) => { isSuccess = success; }, loadingType);

        if (showSpeed)
        {
            if (isDownloadNeeded)
            {
                _currentDataLoadingController.OnDownloadedBytesUpdate += DLC_OnDownloadedBytesUpdate;
            }
        }

        yield return CoroutinesManager.Instance.StartCoroutine(_currentDataLoadingController.InitiateLoad());

        if (showSpeed)
        {
            if (isDownloadNeeded)
            {
                // Unsubscribes after the load, so this finished controller stops writing to the
                // label.
                _currentDataLoadingController.OnDownloadedBytesUpdate -= DLC_OnDownloadedBytesUpdate;
            }
        }

        if (callback != null)
        {
            callback(isSuccess);
        }
    }

    private IEnumerator CalculateDonwloadSpeed()
    {
        while (true)
        {
            yield return new WaitForSeconds(_CALC_SPEED_TIMER);
        }
    }

    /// <summary>
    /// Treats each update as bytes received over _CALC_SPEED_TIMER seconds, so 51200 bytes gives
    /// 51200 / 0.2 / 1024 = 250 KB/s. The shown value is the mean of all slots. Above 1024 KB/s it
    /// switches units, so 2048 shows as 2.00 MB/s.
    /// </summary>
    private void DLC_OnDownloadedBytesUpdate(int bytes)
    {
        _averageSpeed[_speedIndex] = bytes/_CALC_SPEED_TIMER/1024;
        float speed = (Mathf.Abs(_averageSpeed.Sum())/_averageSpeed.Count);

        if (speed > 1024)
        {
            SystemUIScene.DownloadBar.Info = (speed/1024).ToString("F2") + " MB/s";
        }
        else
        {
            SystemUIScene.DownloadBar.Info = speed.ToString("F2") + " KB/s";
        }
        _speedIndex++;
        if (_speedIndex == _maxSpeedListCount - 1)
        {
            _speedIndex = 0;
        }


        // Until the list reaches _maxSpeedListCount, each update appends a zero slot for the next
        // sample; after that, the next slot is zeroed for reuse.
        if (_averageSpeed.Count == _maxSpeedListCount)
        {
            _averageSpeed[_speedIndex] = 0;
        }
        else
        {
            _averageSpeed.Add(0);
        }
    }

    /// <summary>
    /// Moves the slice start past the previous step's share, then records the new share. Shares of
    /// 0.1 then 0.2 give offsets of 0 then 0.1, so the second step draws from 0.1 to 0.3.
    /// </summary>
    private void UpdateDownloadingOffset(float progressOffset)
    {
        _currentDownloadOffset += _nextDownloadOffset;
        _nextDownloadOffset = progressOffset;
    }
    
    /// <summary>
    /// Resets both offsets and shows an empty bar. ResetCancelButton runs before subscribing; then
    /// TerminateCurrentLoading and the optional onCancel are attached, so the button stops the
    /// running controller and also runs the caller's action.
    /// </summary>
    public void BeginLoadingProgress(bool cancelable = false, SystemUIScene.ClickEvent onCancel = null)
    {
        _currentDownloadOffset = 0;
        _nextDownloadOffset = 0;

        _externalCancelLogic = onCancel;

        SystemUIScene.DownloadBar.Progress = _currentDownloadOffset;
        SystemUIScene.DownloadBar.Show();
        SystemUIScene.CancelButton.SetActive(cancelable);

        SystemUIScene.ResetCancelButton();
        SystemUIScene.OnCancelButtonClick += TerminateCurrentLoading;
        if (onCancel != null)
        {
            SystemUIScene.OnCancelButtonClick += _externalCancelLogic;    
        }
        
    }

    /// <summary>
    /// Undoes BeginLoadingProgress: it unsubscribes the stored cancel delegate and
    /// TerminateCurrentLoading, then hides the button and bar.
    /// </summary>
    public void EndLoadingProgress()
    {
        _currentDownloadOffset = 0;
        _nextDownloadOffset = 0;
        if (_externalCancelLogic != null)
        {
            SystemUIScene.OnCancelButtonClick -= _externalCancelLogic;
        }
        SystemUIScene.OnCancelButtonClick -= TerminateCurrentLoading;

        SystemUIScene.CancelButton.SetActive(false);
        SystemUIScene.DownloadBar.Hide();
    }

    /// <summary>
    /// Does nothing before the first Load call; after that, it interrupts the controller created by
    /// the most recent Load.
    /// </summary>
    private void TerminateCurrentLoading()
    {
        if (_currentDataLoadingController != null)
        {
            _currentDataLoadingController.Interrupt();
        }
    }

    #endregion

    #endregion
}
