/*
 * Checks a reported app version, asks the user through a message box and then runs a
 * platform-specific update handler. Each handler builds its URL from the version info. The base
 * handler prefixes relative paths with the media host and forces https, the iOS handler swaps .ipa
 * for .plist, and the store handler uses the URL as given. The constructor installs the store
 * handler, so an accepted update opens the store URL and TempUpdateFilePath is null. The Windows
 * and Android handlers download to a temp file under persistent data and then install it.
 */
using Dramevio.Common.DataManagment;
using Dramevio.Common.DataManagment.Receivers;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Core;
using Dramevio.Core.DI;
using Dramevio.Core.DI.Resolving;
using SystemUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using ApplicationUpdater;

public class ApplicationUpdateService
{
    private abstract class UpdateHandler
    {
        public abstract IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback);

        public virtual string TempUpdateFilePath { get { return null; } }

        protected virtual string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            var result = string.Empty;
            if (versionInfo.url.StartsWith("/"))
            {
                result += App.Instance.ServerInfo.mediaHost;
            }
            result += versionInfo.url;
            return result.Replace("http://", "https://").Replace(" ", "%20");
        }
    }

    private class DefaultUpdateHandler : UpdateHandler
    {
        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            Debug.LogError("No Update available on current platform");
            yield break;
        }
    }

    private class WindowsUpdateHandler : UpdateHandler 
    {
        public override string TempUpdateFilePath 
        {
            get { return Application.persistentDataPath + "/temp.exe"; }
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            var dataProvider = new AppDataProvider();
            dataProvider.BeginLoadingProgress();

            var url = GetUrl(versionInfo);
            Debug.Log("Loading and Installing update from: " + url);

            // A single receiver is loaded with retry. On completion the callback runs first, then
            // the installer starts and the app quits, whatever the success flag says.
            yield return CoroutinesManager.Instance.StartCoroutine(
                dataProvider.Load(new List<IReceiver> 
                    { 
                        new UpdateFileReceiver(url, TempUpdateFilePath) 
                    }, 1, DataLoadingType.Retry, success => 
                    {
                        callback();
                        ApplicationUpdaterNative.Instance.InstallUpdate(TempUpdateFilePath);
                        Application.Quit();
                    }, true));
        }
    }

    private class AndroidUpdateHandler : UpdateHandler 
    {
        public override string TempUpdateFilePath 
        {
            get { return Application.persistentDataPath + "/temp.apk"; }
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            var dataProvider = new AppDataProvider();
            dataProvider.BeginLoadingProgress();

            SystemUIScene.DownloadBar.Text = CommonLocalization.UpdateDownloading;
            
            var url = GetUrl(versionInfo);
            Debug.Log("Loading and Installing update from: " + url);
            
            // This is the same download as the Windows handler, but the app keeps running after
            // the installer starts.
            yield return CoroutinesManager.Instance.StartCoroutine(
                dataProvider.Load(new List<IReceiver> 
                    { 
                new UpdateFileReceiver(url, TempUpdateFilePath)
                        
            }, 1, DataLoadingType.Retry, success =>
                    {
                        callback();
                        ApplicationUpdaterNative.Instance.InstallUpdate(TempUpdateFilePath);
                    }, true));
        }
    }

    private class IOsUpdateHandler : UpdateHandler
    {
        protected override string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            var url = base.GetUrl(versionInfo);
            return url.Replace(".ipa", ".plist");
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            // Nothing is downloaded here: the callback runs first, then installation starts
            // straight from the plist URL.
            callback();
            
            var url = GetUrl(versionInfo);
            Debug.Log("Loading and Installing update from: " + url);
            
            ApplicationUpdaterNative.Instance.InstallUpdate(url);
            yield break;
        }
    }

    private class StoreUpdateHandler : UpdateHandler
    {
        protected override string GetUrl(AppVersionResponse.VersionInfo versionInfo)
        {
            return versionInfo.url;
        }

        public override IEnumerator UpdateApp(AppVersionResponse.VersionInfo versionInfo, Action callback)
        {
            // This handler never invokes the callback; it only opens the store page.
            Application.OpenURL(GetUrl(versionInfo));
            yield break;
        }
    }

    /// <summary>
    /// Set once in the constructor and used by every update and temp-file call.
    /// </summary>
    private UpdateHandler _updateHandler;

    public ApplicationUpdateService()
    {
        _updateHandler = new StoreUpdateHandler();
    }

    public string TempUpdateFilePath
    {
        get
        {
            return _updateHandler.TempUpdateFilePath;
        }
    }

    public void CheckDeleteTempUpdateFile()
    {
        // File.Exists returns false for a null path, so with a handler that has no temp file this
        // does nothing.
        if (File.Exists(TempUpdateFilePath))
        {
            File.Delete(TempUpdateFilePath);
        }
    }

    public IEnumerator CheckNewAppVersion(AppVersionResponse.VersionInfo versionInfo, Action onCancel, Action onOk) 
    {
        // A null version info finishes without a dialog and without calling either callback.
        if(versionInfo != null) 
        {
            var cancelled = false;
            // A forced update shows only an OK button, so cancelled stays false and the update
            // always proceeds.
            if(versionInfo.forceUpdate)
            {
                yield return CoroutinesManager.Instance.StartCoroutine(SystemUIScene.AppMessageBox.CShow(
                    CommonLocalization.ForceUpdateDescription, CommonLocalization.Ok));
            }
            else
            {
                yield return CoroutinesManager.Instance.StartCoroutine(SystemUIScene.AppMessageBox.CShow(CommonLocalization.UpdateDescription,
                                                    CommonLocalization.Ok, null,
                                                    CommonLocalization.Cancel, () => { cancelled = true; }));
            }
            if(!cancelled)
            {
                // onOk is handed to the handler, which decides when it runs, or whether it runs at
                // all.
                yield return CoroutinesManager.Instance.StartCoroutine(_updateHandler.UpdateApp(versionInfo, onOk));
            }
            else
            {
                onCancel();
            }
        }
    }
}
