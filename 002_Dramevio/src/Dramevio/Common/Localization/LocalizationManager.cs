/*
 * Caches localization dictionaries per id and language with a load time, and builds one merged
 * key-to-text map from a chosen set of ids plus dictionaries flagged common. Loading code asks
 * GetOutdatedDictionaries which ids to fetch, stores each result with UpdateDictionary, then calls
 * UpdateCurrentSet to pick the active language and rebuild or extend the merged map. Lookups
 * through GetString read the merged map, or one named dictionary in CurrentLanguage, and fall back
 * to returning the key. Entries count as fresh for 30 minutes after their timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.Common.Localization
{
    /// <summary>
    /// Kept alive across scene loads by OnAwake.
    /// </summary>
    public class LocalizationManager : UnitySingleton<LocalizationManager>
    {
        private const float _UPDATE_INTERVAL_MINUTES = 30.0f;
        
        /// <summary>
        /// Ids flagged common in UpdateDictionary; nothing here removes them, not even
        /// ClearLoadedDictionaries.
        /// </summary>
        private HashSet<string> _commonDictionaries = new HashSet<string>();
        private HashSet<string> _currentSet;
        
        /// <summary>
        /// Keys compare by Id and Lang only, so a freshly built DictionaryInfo finds the stored one
        /// regardless of LastUpdated.
        /// </summary>
        private Dictionary<DictionaryInfo, Dictionary<string, string>> _loadedDictionaries = new Dictionary<DictionaryInfo, Dictionary<string, string>>();
        /// <summary>
        /// Merged map read by the one-argument GetLocalizedString.
        /// </summary>
        private Dictionary<string, string> _current = new Dictionary<string, string>();

        public string CurrentLanguage { get; private set; }
        public List<string> CurrentSet => _currentSet.ToList();
        public HashSet<string> CommonDictionaries
        {
            get { return _commonDictionaries; }
        }

        private LocalizationManager()
        {
            _current = new Dictionary<string, string>();
            _currentSet = new HashSet<string>();
        }

        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public List<string> GetOutdatedDictionaries(string lang, bool isAdditive, params string[] dictionaries)
        {
            var loadedDictionaries = GetLoadedDictionaries(lang);
            // Requested ids, plus the current set when additive, plus all common ids, minus those
            // fresh for the language; e.g. request {ui}, common {base}, fresh {ui} gives [base].
            return dictionaries.Union(isAdditive ? _currentSet : new HashSet<string>()).Union(_commonDictionaries).Except(loadedDictionaries).ToList();
        }

        public List<string> GetLoadedDictionaries(string lang)
        {
            // Fresh means stamped within the last 30 minutes; an entry exactly 30 minutes old is
            // excluded.
            return _loadedDictionaries.Keys.Where(info => info.Lang == lang)
                .Where(info => info.LastUpdated > DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES))
                .Select(info => info.Id).ToList();
        }

        public void UpdateDictionary(string lang, string dictionaryId, Dictionary<string, string> data, bool isCommon = false)
        {
            var di = new DictionaryInfo { Id = dictionaryId, Lang = lang };
            if (_loadedDictionaries.ContainsKey(di))
            {
                // The stored key object is looked up so its timestamp can change; the indexer on
                // the next line replaces only the value and keeps that stored key.
                _loadedDictionaries.Keys.First(info => info.Id == dictionaryId && info.Lang == lang).LastUpdated = DateTime.UtcNow;
                _loadedDictionaries[di] = data;
            }
            else
            {
                // A new common dictionary is stamped 30 minutes in the past, so
                // GetLoadedDictionaries treats it as outdated until it is updated again.
                _loadedDictionaries.Add(new DictionaryInfo { Id = dictionaryId, Lang = lang, 
                    LastUpdated = !isCommon ? DateTime.UtcNow : DateTime.UtcNow - TimeSpan.FromMinutes(_UPDATE_INTERVAL_MINUTES) }, data);
            }

            if (isCommon)
            {
                _commonDictionaries.Add(dictionaryId);
            }
        }

        public void ClearLoadedDictionaries()
        {
            // Leaves common ids and CurrentLanguage as they were.
            _loadedDictionaries = new Dictionary<DictionaryInfo, Dictionary<string, string>>();
            _current = new Dictionary<string, string>();
            _currentSet = new HashSet<string>();
        }

        public void UpdateCurrentSet(string lang, List<string> dictionaryIds, bool isAdditive = false)
        {
            CurrentLanguage = lang;
            // The set is replaced with the given ids plus common ids even in additive mode.
            _currentSet = new HashSet<string>(dictionaryIds.Union(_commonDictionaries));
            // Additive mode merges only the listed ids into the existing map, with later values
            // overwriting; ids not loaded for the language are logged and skipped. Common
            // dictionaries and entries from earlier calls stay as they were.
            if (isAdditive)
            {
                foreach (var dictionaryId in dictionaryIds)
                {
                    var di = new DictionaryInfo { Lang = lang, Id = dictionaryId };
                    if (!_loadedDictionaries.ContainsKey(di))
                    {
                        Debug.LogWarning(string.Format("Attempt to add unexisting dictionaty {0}!", dictionaryId));
                        continue;
                    }
                    foreach (var phrase in _loadedDictionaries[di])
                    {
                        if (!_current.ContainsKey(phrase.Key))
                        {
                            _current.Add(phrase.Key, phrase.Value);
                        }
                        else
                        {
                            _current[phrase.Key] = phrase.Value;
                        }
                    }
                }
            }
            else
            {
                // Rebuilds from scratch. Distinct only removes identical key/value pairs. If one
                // key has two different values across dictionaries, the later value wins.
                _current = _loadedDictionaries.Where(
                    dict => (dictionaryIds.Contains(dict.Key.Id) || _commonDictionaries.Contains(dict.Key.Id)) && dict.Key.Lang == lang).SelectMany(dict => dict.Value).Distinct().GroupBy(dict => dict.Key).ToDictionary(group => group.Key, group => group.Last().Value);
            }
        }
        
        /// <summary>
        /// Returns the cached dictionary itself, or a new empty one with a warning.
        /// </summary>
        public Dictionary<string, string> GetLocalizedDictionary(string dictionaryId, string language)
        {
            var dictId = new DictionaryInfo { Id = dictionaryId, Lang = language };
            if (_loadedDictionaries.ContainsKey(dictId))
            {
                return _loadedDictionaries[dictId];
            }
            Debug.LogWarning(string.Format("Unable to locate dictionary {0}. Locale - {1}!", dictionaryId, language));
            return new Dictionary<string, string>();
        }

        public string GetLocalizedString(string dictionaryId, string key)
        {
            // Uses CurrentLanguage, which only UpdateCurrentSet sets.
            var dictId = new DictionaryInfo {Id = dictionaryId, Lang = CurrentLanguage};
            if (!_loadedDictionaries.ContainsKey(dictId))
            {
                Debug.LogWarning(string.Format("Unable to locate dictionary - {0}!", dictionaryId));
                return key;
            }
            if (!_loadedDictionaries[dictId].ContainsKey(key))
            {
                Debug.LogWarning(string.Format("Unable to locate localized key - {0}!", key));
                return key;
            }
            return _loadedDictionaries[dictId][key];
        }

        public string GetLocalizedString(string key)
        {
            if (!_current.ContainsKey(key))
            {
                Debug.LogWarning(string.Format("Unable to locate localized key - {0}!", key));
                return key;
            }
            return _current[key];
        }

        public static string GetString(string key)
        {
            return Instance.GetLocalizedString(key);
        }

        public static string GetString(string dictionary, string key)
        {
            return Instance.GetLocalizedString(dictionary, key);
        }

        /// <summary>
        /// Cache key; equality and hash both use Id and Lang alone, so dictionary lookups ignore
        /// LastUpdated.
        /// </summary>
        private class DictionaryInfo
        {
            public string Id { get; set; }
            public string Lang { get; set; }

            public DateTime LastUpdated { get; set; }

            private bool Equals(DictionaryInfo other)
            {
                return string.Equals(Id, other.Id) && string.Equals(Lang, other.Lang);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                return obj.GetType() == GetType() && Equals((DictionaryInfo) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((Id != null ? Id.GetHashCode() : 0) * 397) ^ (Lang != null ? Lang.GetHashCode() : 0);
                }
            }
        }
    }
}
