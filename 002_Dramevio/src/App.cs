/*
 * Holds app-wide state on one GameObject that is kept across scene loads: lesson data, a
 * feature-to-package map, video and spid responses, and an audio manager created on first use.
 * ServerInfo is read through SpidInfo, so clearing SpidInfo also hides the server info. ClearCache
 * wipes stored data. When asked, it also resets localization and server state and reloads the
 * scene. LoadCommonLocalization refills the common dictionaries from the localization cache and
 * then selects the set for the user's language.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppNavigationService;
using ApplicationUpdater;
using Dramevio.Common.Caching;
using Dramevio.Common.DataManagment;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Auth;
using Dramevio.Core;
using Dramevio.Core.Audio;
using SQLite4Unity3d;
using Dramevio.Core.Db;
using Dramevio.Hospitality.Common.Responses;
using Dramevio.Common.Requests.Remote;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.LessonsStructure.Model;
using Dramevio.Hospitality.Common.VideoServices;

public class App : UnitySingleton<App>
{
    public const string DEFAULT_ASSEMBLY_NAME = "Assembly-CSharp";
    private AudioManager _audioManager;
    private List<Category> _lessons;
    private LessonsSettings _lessonsSettings;
    private VideoDataResponse _videoData;
    private SpidInfoResponse _spidInfo;
    public static int HK_FEATURE_ID = 10;
    public static int FB_FEATURE_ID = 11;
    private Dictionary<string, List<string>> _packagesByFeatures = new Dictionary<string, List<string>>();

    public App()
    {
    }

    public List<Category> Lessons
    {
        get
        {
            return _lessons;
        }
        set
        {
            _lessons = value;
        }
    }

    public Dictionary<string, List<string>> PackagesByFeatures
    {
        get
        {
            return _packagesByFeatures;
        }
        set
        {
            _packagesByFeatures = value;
        }
    }

    public LessonsSettings LessonsSettings
    {
        get
        {
            return _lessonsSettings;
        }
        set
        {
            _lessonsSettings = value;
        }
    }

    public VideoDataResponse VideoData
    {
        get
        {
            return _videoData;
        }
        set
        {
            _videoData = value;
        }
    }

    public SpidInfoResponse SpidInfo
    {
        get
        {
            return _spidInfo;
        }
        set
        {
            _spidInfo = value;
        }
    }

    public ServerInfoData ServerInfo
    {
        get { return SpidInfo == null ? null : SpidInfo.serverInfo; }
    }

    public AudioManager AudioManager
    {
        get
        {
            // The manager is created on first access only. The sound volume is set first: 0 when
            // effects are disabled, otherwise the stored effects volume. GetOrAddComponent reuses
            // an AudioManager already on this object.
            if (_audioManager == null)
            {
                NGUITools.soundVolume = !AppSettings.Instance.UserSettings.SfxEnabled ? 0 : AppSettings.Instance.UserSettings.SfxVolume;
                _audioManager = this.GetOrAddComponent<AudioManager>();
                _audioManager.Init(AppSettings.Instance.UserSettings);
            }
            return _audioManager;
        }
    }

    public static void ClearCache(bool clearUserSettings = false, bool withReloadScene = false)
    {
        if (clearUserSettings)
        {
            PlayerPrefs.DeleteAll();
        }
        // Only subdirectories of the persistent data path are removed, each recursively; files
        // lying directly in that path stay.
        var directories = Directory.GetDirectories(Application.persistentDataPath);
        foreach (var dir in directories)
        {
            Directory.Delete(dir, true);
        }
        if (withReloadScene)
        {
            // After this, ServerInfo is null until new spid data is set, and the common
            // dictionaries are loaded again before the scene reload.
            LocalizationManager.Instance.ClearLoadedDictionaries();
            App.Instance.SpidInfo = null;
            AppSettings.Instance.UserSettings.ResetContentVersionPeriodicCheck();
            LoadCommonLocalization();
            NavigationService.Instance.ReloadCurrentScene();
        }
    }

    public static void LoadCommonLocalization(params LanguageCode[] forLanguages)
    {
        var commonDictionariesIds = AppSettings.Instance.PrecachedDictionaries.Where(d => d.IsCommon).Select(d => d.DictionaryId).ToList();
        // Passing no languages means every supported language.
        if (forLanguages.Length == 0)
        {
            forLanguages = AppSettings.Instance.SupportedLanguages.ToArray();
        }
        foreach (var lang in forLanguages)
        {
            // All common dictionaries for one language load in a single call. The result must hold
            // an entry for each requested id, since each id is indexed directly below.
            var localizationData = LocalizationCaching.LoadFromCache(commonDictionariesIds.ToArray(), lang.ToString());
            foreach (var dictionaryId in commonDictionariesIds)
            {
                LocalizationManager.Instance.UpdateDictionary(lang.ToString(), dictionaryId, localizationData[dictionaryId], true);
            }
        }
        // The current set always switches to the user's language, whatever forLanguages held:
        // loading only language A while the user language is B refreshes A yet selects B.
        LocalizationManager.Instance.UpdateCurrentSet(AppSettings.Instance.UserSettings.Language.ToString(), commonDictionariesIds, false);
    }

    protected override void Awake()
    {
        base.Awake();
        
        // Keeps this object alive across scene loads, including the ReloadCurrentScene call in
        // ClearCache.
        DontDestroyOnLoad(gameObject);
    }
}
