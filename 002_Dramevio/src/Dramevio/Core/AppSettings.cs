/*
 * Holds the app's settings as a Unity ScriptableObject. A shipped asset supplies the defaults and
 * the lists of features, languages, dictionaries, scene qualities and emulated content, while user
 * preferences and sign-in data are kept as JSON in PlayerPrefs. Instance loads lazily through
 * Load, which copies the asset, lays the saved UserSettings and AuthSettings over it, and clears
 * the cache when the saved APP_VERSION differs. Each setter on the two nested settings classes
 * raises OnDataChanged, which Load wires to Save, so every change rewrites the whole object.
 * Screen-aspect helpers and ApplyQualitySettings turn the device shape and the scene type into
 * display choices.
 */
using UnityEngine;
using Dramevio.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using System;
using Dramevio.Common.Requests.Remote;
using Dramevio.Social;
using Dramevio.Common.Requests;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;

namespace Dramevio.Core
{
    /// <summary>
    /// The defaults live in a Resources asset loaded by APP_SETTINGS_KEY, and runtime code reaches
    /// them through Instance, which works on a copy rather than on the asset.
    /// </summary>
    [Serializable]
    public class AppSettings : ScriptableObject
    {
        #region Singleton implementation and data save/load
        /// <summary>
        /// Serves both as the Resources asset path and as the PlayerPrefs key, so renaming the
        /// asset changes what Load finds.
        /// </summary>
        public static readonly string APP_SETTINGS_KEY = "appSettings";
        static AppSettings _instance = null;
        [JsonIgnore]
        public bool USE_DLC = true;
        /// <summary>
        /// Written into the saved JSON and compared in Load with the asset's value; a mismatch
        /// clears the cache.
        /// </summary>
        public int APP_VERSION = 999;
        [JsonIgnore]
        public string SPID = "9999";

        [JsonIgnore]
        public int API_VERSION = 7;
        [JsonIgnore]
        public int CLOUDAPP_VERSION = 4;
        [JsonIgnore]
        public string MEDIA_SUFIX = "/cloudapp004/resources/preschool/assets/";
        [JsonIgnore]
        public string VIDEO_SUFIX = "Housekeeping/";


        /// <summary>
        /// Read by ApplyQualitySettings; each entry pairs a scene type name with a quality level
        /// name.
        /// </summary>
        public List<ScenesQualitySettings> ScenesQualities = new List<ScenesQualitySettings>();

        public List<FeatureSettings> Features = new List<FeatureSettings>();
        /// <summary>
        /// Read by UserLocalSettings.Language: a device language that is not listed here falls back
        /// to en_US.
        /// </summary>
        public List<LanguageCode> SupportedLanguages = new List<LanguageCode>();
        public List<DictionarySettings> PrecachedDictionaries = new List<DictionarySettings>();
        public List<string> PredefinedPackages = new List<string>();
        public List<string> RequiredKeys = new List<string>();

        public UserLocalSettings UserSettings = new UserLocalSettings();
        public AuthorizationSettings AuthSettings = new AuthorizationSettings();

        /// <summary>
        /// Load never takes this from saved data, so its contents always come from the asset.
        /// </summary>
        public EmulationSettings EmulatedStructure = new EmulationSettings();

        [JsonIgnore]
        public bool IsWideScreen
        {
            get
            {
                // Uses the main camera's aspect rather than the screen's, with the same 1.59
                // cutoff that ScreenAspect uses for Narrow; Camera.main has to exist when this is
                // read.
                return Camera.main.aspect > 1.59f;
            }
        }

        [JsonIgnore]
        public static bool NetworkReachable
        {
            get
            {
                // Reflects only whether Unity reports some network route; it does not contact any
                // server.
                return Application.internetReachability != NetworkReachability.NotReachable;
            }
        }

        public static AppSettings Instance
        {
            get
            {
                // The first access runs Load; later accesses reuse the cached copy.
                if (_instance == null)
                    _instance = AppSettings.Load();
                return _instance;
            }
        }

        [JsonIgnore]
        public ScreenAspects ScreenAspect {
            get
            {
                // For example, 1920x1080 gives 1.78 and is Wide, 2340x1080 gives 2.17 and is
                // ExtraWide, and 1024x768 gives 1.33 and is Narrow.
                var aspect = (float)Screen.width / (float)Screen.height;
                if (aspect <= 1.59f)
                    return ScreenAspects.Narrow;
                else if (aspect >= 1.8f)
                    return ScreenAspects.ExtraWide;
                else return ScreenAspects.Wide;
            }
        }

        public static AppSettings Load()
        {
            // Instantiate makes a runtime copy, so changes made while the app runs never touch the
            // shipped asset.
            AppSettings settings = Instantiate(Resources.Load<AppSettings>(AppSettings.APP_SETTINGS_KEY));
            
            string data = PlayerPrefs.GetString(AppSettings.APP_SETTINGS_KEY, string.Empty);
            if (!string.IsNullOrEmpty(data))
            {
                // Only UserSettings and AuthSettings are taken from the saved copy; every other
                // member keeps the asset's value.
                AppSettings loadedSettings = Json.DeserializeFromString<AppSettings>(data);
                if (loadedSettings != null)
                {
                    settings.UserSettings = loadedSettings.UserSettings;
                    settings.AuthSettings = loadedSettings.AuthSettings;
                    // The saved JSON holds the APP_VERSION of the build that wrote it, so a
                    // different value means a new build is running; the new number is stored on
                    // the next Save.
                    if (loadedSettings.APP_VERSION != settings.APP_VERSION)
                    {
                        Debug.Log("Application update was made by user. Clearing all previous cache.");
                        App.ClearCache(false, false);
                    }
                }
            }
            // The handlers are attached after the saved objects are swapped in, because the
            // deserialized instances carry no subscribers; from then on every setter call saves
            // the whole object.
            settings.UserSettings.OnDataChanged += () => settings.Save();
            settings.AuthSettings.OnDataChanged += () => settings.Save();
            return settings;
        }
        public void Save()
        {
            // Serializes the whole object, indented, then flushes PlayerPrefs to disk at once.
            string data = Json.SerializeToString(this, true);
            PlayerPrefs.SetString(AppSettings.APP_SETTINGS_KEY, data);
            PlayerPrefs.Save();
        }
        public void Clear()
        {
            // The nested Clear methods reset fields without raising OnDataChanged, so this single
            // Save persists both.
            UserSettings.Clear();
            AuthSettings.Clear();
            Save();
        }
        #endregion
        [Serializable]
        public class UserLocalSettings
        {
            #region Fields
            /// <summary>
            /// Starts with an empty delegate so setters can raise it without a null check;
            /// AppSettings.Load adds the handler that saves.
            /// </summary>
            public event System.Action OnDataChanged = delegate { };
            [SerializeField]
            protected LanguageCode _language;
            [SerializeField]
            protected bool _musicEnabled = true;
            [SerializeField]
            protected float _musicVolume = 0.5f;
            [SerializeField]
            protected string _microphoneName = string.Empty;
            [SerializeField]
            protected bool _sfxEnabled = true;
            [SerializeField]
            protected float _sfxVolume = 0.5f;
            [SerializeField]
            VideoQualities _videoQuality;
            [SerializeField]
            bool _preLoadVideo = true;
            [SerializeField]
            string _lastOpenedCategory;
            [SerializeField]
            string _lastOpenedPackage;
            string _currentTopicID;
            /// <summary>
            /// Starts as an empty response, so ContentVersion can be queried before any server
            /// response has been stored.
            /// </summary>
            AppVersionResponse _contentVersionResponse = new AppVersionResponse();

            public event System.Action OnLanguageChanged = delegate { };

            #endregion
            #region Public members
            public virtual LanguageCode Language
            {
                get
                {
                    // None means no language has been chosen yet; the device language is then
                    // mapped, for example ChineseSimplified to zh_CN, and anything unmapped to
                    // en_US.
                    if (_language == LanguageCode.None)
                    {
                        switch (Application.systemLanguage)
                        {
                            case SystemLanguage.Chinese:
                            case SystemLanguage.ChineseSimplified:
                                _language = LanguageCode.zh_CN;
                                break;
                            case SystemLanguage.Thai:
                                _language = LanguageCode.th_TH;
                                break;
                            case SystemLanguage.Indonesian:
                                _language = LanguageCode.id_ID;
                                break;
                            case SystemLanguage.Arabic:
                                _language = LanguageCode.ar_SA;
                                break;
                            default:
                                _language = LanguageCode.en_US;
                                break;
                        }
                        // Before Instance exists the result is thrown away, so a later read
                        // resolves it again. Otherwise a language missing from SupportedLanguages
                        // becomes en_US; for example th_TH does so when only en_US is listed. The
                        // resolved value stays in memory and is not saved here.
                        if (_instance == null)
                            _language = LanguageCode.None;
                        else if (!_instance.SupportedLanguages.Contains(_language))
                            _language = LanguageCode.en_US;
                    }
                    return _language;
                }
                set
                {
                    // The value is persisted before the OnLanguageChanged listeners run.
                    _language = value;
                    Save();
                    OnLanguageChanged();
                }
            }
            public virtual bool MusicEnabled
            {
                get
                {
                    return _musicEnabled;
                }
                set
                {
                    _musicEnabled = value;
                    Save();
                }
            }

            public string MicrophoneName
            {
                get
                {
                    // With no stored name, the first device Unity reports is cached without
                    // saving; with no devices, the empty string is kept.
                    if (string.IsNullOrEmpty(_microphoneName) &&
                        Microphone.devices.Length > 0)
                        _microphoneName = Microphone.devices[0];
                    return _microphoneName;
                }
                set
                {
                    _microphoneName = value;
                    Save();
                }
            }
            public virtual float MusicVolume
            {
                get
                {
                    return _musicVolume;
                }
                set
                {
                    _musicVolume = value;
                    Save();
                }
            }
            public virtual bool SfxEnabled
            {
                get
                {
                    return _sfxEnabled;
                }
                set
                {
                    _sfxEnabled = value;
                    Save();
                }
            }
            public virtual float SfxVolume
            {
                get
                {
                    return _sfxVolume;
                }
                set
                {
                    _sfxVolume = value;
                    Save();
                }
            }

            public VideoQualities VideoQuality
            {
                get
                {
                    return _videoQuality;
                }
                set
                {
                    _videoQuality = value;
                    Save();
                }
            }

            public bool PreLoadVideo
            {
                get
                {
                    return _preLoadVideo;
                }
                set
                {
                    _preLoadVideo = value;
                    Save();
                }
            }

            /// <summary>
            /// Fixed to Monday whatever the device locale.
            /// </summary>
            public DayOfWeek FirstDayOfWeek
            {
                get
                {
                    return DayOfWeek.Monday;
                }
            }

            public string LastOpenedCategory
            {
                get
                {
                    return _lastOpenedCategory;
                }
                set
                {
                    _lastOpenedCategory = value;
                    Save();
                }
            }
            public string LastOpenedPackage
            {
                get
                {
                    return _lastOpenedPackage;
                }
                set
                {
                    _lastOpenedPackage = value;
                    Save();
                }
            }

            public string CurrentTopicID
            {
                get
                {
                    return _currentTopicID;
                }
                set
                {
                    _currentTopicID = value;
                    Save();
                }
            }

            public enum NextTopicStates
            {
                Unknown,
                Locked,
                Unlocked
            }
            /// <summary>
            /// Held only in memory; setting it raises no save.
            /// </summary>
            [JsonIgnore]
            public NextTopicStates NextTopicState;

            public AppVersionResponse ContentVersionResponse
            {
                get
                {
                    return _contentVersionResponse;
                }
                set
                {
                    _contentVersionResponse = value;
                    Save();
                }
            }

            public int ContentVersion(int featureId)
            {
                // Returns -1 when the stored response has no entry for this feature at the current
                // APP_VERSION.
                var content = _contentVersionResponse.GetContentVersion(featureId, AppSettings.Instance.APP_VERSION);
                return content != null ? content.version : -1;
            }
            public int ContentSubVersion(int featureId)
            {
                // The same lookup as ContentVersion, but it returns the subversion, again -1 when
                // there is no entry.
                var content = _contentVersionResponse.GetContentVersion(featureId, AppSettings.Instance.APP_VERSION);
                return content != null ? content.subversion : -1;
            }

            public void ResetContentVersionPeriodicCheck()
            {
                // Backdates receiveTime by 100 days, so anything comparing it with the current
                // time sees an old response; no save is raised.
                _contentVersionResponse.receiveTime = DateTime.UtcNow - TimeSpan.FromDays(100);
            }

            #endregion
            #region Helpers
            protected void Save()
            {
                OnDataChanged();
            }
            public void Clear()
            {
                // Resets navigation state to the literal default category; language, audio and
                // video choices are kept.
                _lastOpenedCategory = "toggle1";
                _currentTopicID = null;
                _lastOpenedPackage = null;
            }
            #endregion
        }

        [Serializable]
        public class EmulationSettings
        {
            /// <summary>
            /// Read-only: the flag and the lists come from the asset's serialized fields and are
            /// never set by code here.
            /// </summary>
            public bool IsEnabled
            {
                get { return _isEnabled; }
            }

            public List<EmCategory> Categories
            {
                get { return _categories; }
            }
            public List<EmPackage> Packages
            {
                get { return _packages; }
            }
            public List<EmTopic> Topics
            {
                get { return _topics; }
            }
            public List<EmLesson> Lessons
            {
                get { return _lessons; }
            }

            [SerializeField]
            bool _isEnabled = false;
            [SerializeField]
            List<EmCategory> _categories;
            [SerializeField]
            List<EmPackage> _packages;
            [SerializeField]
            List<EmTopic> _topics;
            [SerializeField]
            List<EmLesson> _lessons;

            /// <summary>
            /// Emulated items refer to their parent by name: packages through categoryName, topics
            /// through packageName and lessons through topicName, so renaming a parent needs
            /// matching edits in its children.
            /// </summary>
            [Serializable]
            public class EmCategory
            {
                public string categoryName;
                public string id;
            }

            [Serializable]
            public class EmPackage
            {
                public string categoryName;
                public string packageName;
                public string id;
                public bool orderByTopic;
            }

            [Serializable]
            public class EmTopic
            {
                public string packageName;
                public string topicName;
                public string id;
                public int order;
            }

            [Serializable]
            public class EmLesson
            {
                public string topicName;
                public string lessonName;
                public string id;
                public int order;
            }
        }

        [Serializable]
        public class AuthorizationSettings
        {
            /// <summary>
            /// Raised by every setter through Save, SessionID included.
            /// </summary>
            public event System.Action OnDataChanged = delegate { };
            #region Public members
            public virtual string UserID
            {
                get
                {
                    return _userID;
                }
                set
                {
                    _userID = value;
                    Save();
                }
            }
            public virtual bool IsAnonUser
            {
                get
                {
                    return _isAnonUser;
                }
                set
                {
                    _isAnonUser = value;
                    Save();
                }
            }
            [JsonIgnore]
            public virtual string SessionID
            {
                get
                {
                    return _sessionID;
                }
                set
                {
                    _sessionID = value;
                    Save();
                }
            }
            public virtual string SigninID
            {
                get
                {
                    return _signinID;
                }
                set
                {
                    _signinID = value;
                    Save();
                }
            }
            public virtual string Username
            {
                get
                {
                    return _username;
                }
                set
                {
                    _username = value;
                    Save();
                }
            }
            public virtual string Password
            {
                get
                {
                    return _password;
                }
                // Only a salted digest is kept, never the password itself: nothing reads it back,
                // IsUserReady only asks whether a password was remembered.
                set
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        _password = value;
                    }
                    else
                    {
                        // The stored string is 16 salt bytes followed by 32 derived bytes, 48
                        // bytes or 64 Base64 characters, made with 10000 PBKDF2 iterations over
                        // SHA-256. A null or empty value is stored as given, which leaves
                        // IsUserReady false.
                        using (var digest = new Rfc2898DeriveBytes(value, 16, 10000, HashAlgorithmName.SHA256))
                        {
                            _password = Convert.ToBase64String(digest.Salt.Concat(digest.GetBytes(32)).ToArray());
                        }
                    }
                    Save();
                }
            }
            [JsonIgnore]
            public string DeviceID
            {
                get
                {
                    // Read from Unity on each access and never stored.
                    return SystemInfo.deviceUniqueIdentifier;
                }
            }
            [JsonIgnore]
            public bool IsUserReady
            {
                get
                {
                    // True once any non-empty password digest is held; Clear resets it to false.
                    return !string.IsNullOrEmpty(Password);
                }
            }
            #endregion
            #region Fields
            [SerializeField]
            protected string _userID;
            [SerializeField]
            protected bool _isAnonUser;
            [SerializeField]
            protected string _sessionID;
            [SerializeField]
            protected string _signinID;
            [SerializeField]
            protected string _username;
            [SerializeField]
            protected string _password;
            #endregion
            #region Helpers
            protected void Save()
            {
                OnDataChanged();
            }
            #endregion
            /// <summary>
            /// Resets every field without raising OnDataChanged; AppSettings.Clear saves
            /// afterwards.
            /// </summary>
            public void Clear()
            {
                _userID = null;
                _isAnonUser = false;
                _sessionID = null;
                _signinID = null;
                _username = null;
                _password = null;
            }
        }

        [Serializable]
        public class FeatureSettings
        {
            public int FeatureId;
            public string FeaturePrefix;
        }

        [Serializable]
        public class DictionarySettings
        {
            public string DictionaryId;
            public bool IsCommon;
        }

        [Serializable]
        public class ScenesQualitySettings
        {
            public string SceneType;
            public string Quality;
        }

        public enum ScreenAspects
        {
            Narrow,
            Wide,
            ExtraWide
        }

        public enum VideoQualities
        {
            High,
            Medium,
            Low
        }

        /// <summary>
        /// Matches type.Name against ScenesQualities; for example, a type named MenuScene needs an
        /// entry whose SceneType is "MenuScene". If several entries match, the first one is used.
        /// </summary>
        public void ApplyQualitySettings(System.Type type, bool applyExpenciveChanges = false)
        {
            if (type == null)
                return;
            string typeName = type.Name;
            if (ScenesQualities.Any(x => x.SceneType == typeName))
            {
                var quality = ScenesQualities.First(x => x.SceneType == typeName).Quality;
                var qualityNames = QualitySettings.names;
                // The quality name must equal one of the project's quality level names exactly;
                // otherwise an error is logged and the level stays as it was.
                // applyExpenciveChanges is passed straight to SetQualityLevel.
                int qualityIndex = Array.IndexOf(qualityNames, quality);
                if (qualityIndex > -1)
                    QualitySettings.SetQualityLevel(qualityIndex, applyExpenciveChanges);
                else
                    Debug.LogError("No such quality: " + quality);
            }
            else
                Debug.LogWarning("No quality for such scene: " + typeName);
        }
    }
}
