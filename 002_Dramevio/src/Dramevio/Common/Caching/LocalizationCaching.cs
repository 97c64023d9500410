/*
 * Stores server-sent localization dictionaries in the local database as JSON, one row per language
 * and dictionary name, and reads them back as string maps. Both SaveToCache overloads walk a
 * language-to-dictionary map and pass each entry to CacheStrings, which writes only when the
 * incoming timestamp is newer than the stored one. GetTimestamps reports the stored timestamps
 * grouped under the language. LoadFromCache turns stored rows into key-to-string maps, giving an
 * empty map and a logged error for a missing row.
 */
namespace Dramevio.Common.Caching
{
  using Dramevio.Common.Localization.Model;
  using System.Collections.Generic;
  using System.Linq;

  public static class LocalizationCaching
  {
    public static void SaveToCache(Dramevio.Common.Requests.Remote.LocalizedStringsResponse response)
    {
      if (response != null && response.localeDictionaryStringsData != null)
      {
        foreach (var languageKvp in response.localeDictionaryStringsData)
        {
          string language = languageKvp.Key;

          foreach (var dictionaryKvp in languageKvp.Value)
          {
            string dictionaryName = dictionaryKvp.Key;
            Dramevio.Common.Requests.Remote.LocalizedStringsResponse.StringsData data = dictionaryKvp.Value;
            string json = Dramevio.Common.Utils.Json.SerializeToString(data.strings, true);

            CacheStrings(language, dictionaryName, json, data.timestamp);
          }
        }
      }
    }

    public static void SaveToCache(Dramevio.Common.Requests.Remote.LocalizedStringsResponse2 response)
    {
      if (response != null && response.localeDictionaryStringsData != null)
      {
        foreach (var languageKvp in response.localeDictionaryStringsData)
        {
          string language = languageKvp.Key;

          foreach (var dictionaryKvp in languageKvp.Value)
          {
            string dictionaryName = dictionaryKvp.Key;
            Dramevio.Common.Requests.Remote.LocalizedStringsResponse2.StringsData data = dictionaryKvp.Value;
            string json = Dramevio.Common.Utils.Json.SerializeToString(data.strings, true);

            CacheStrings(language, dictionaryName, json, data.timestamp);
          }
        }
      }
    }

    private static void CacheStrings(string language, string dictionaryName, string json, long timestamp)
    {
      long oldTimestamp = LocalDbManager.GetDictionaryTimestamp(dictionaryName, language);

      // Only a strictly newer timestamp is written: with a stored 100, an incoming 100 leaves the
      // row untouched, while 101 replaces it.
      if (oldTimestamp < timestamp)
      {
        // An empty serialized string is never written, so any older row stays in place.
        if (json.Length > 0)
        {
          DbTableModelDictionary dictionary = new DbTableModelDictionary
          {
            Key = dictionaryName,
            Value = json,
            Language = language,
            Timestamp = timestamp,
          };
          LocalDbManager.AddOrUpdateLocalization(dictionary);
        }
      }
    }

    public static Dictionary<string, Dictionary<string, string>> LoadFromCache(string[] dictionaryNames, string language)
    {
      // Distinct comes first because ToDictionary throws on a repeated key, so the names
      // {"a","a","b"} give two entries.
      return dictionaryNames.Distinct()
        .ToDictionary((key) => key,
          (key) => GetStringsFromDictionary(key, language)
      );
    }

    private static Dictionary<string, string> GetStringsFromDictionary(string key, string language)
    {
      DbTableModelDictionary localization = LocalDbManager.GetDictionary(key, language);

      if (localization == null || localization.Value == null)
      {
        // Loading goes on with an empty map instead of failing, so the result still has an entry
        // for every requested name.
        UnityEngine.Debug.LogError("Localization dictionary for " + key + " " + language + " is missing");
        return new Dictionary<string, string>();
      }

      return Dramevio.Common.Utils.Json.DeserializeFromString<Dictionary<string, string>>(localization.Value);
    }

    // Fetches timestamps for given keys in a given language
    public static Dictionary<string, Dictionary<string, long>> GetTimestamps(string[] keys, string language)
    {
      var dictionary = new Dictionary<string, long>();

      foreach (var dictionaryName in keys.Distinct())
      {
        long timestamp = LocalDbManager.GetDictionaryTimestamp(dictionaryName, language);
        // "packages" is reported as 0 whatever is stored, the same as a missing row.
        if (timestamp == -1 || dictionaryName == "packages")
        {
          timestamp = 0L; // if missing in the database set local timestamp to zero so that remote version is always fetched
        }
        dictionary.Add(dictionaryName, timestamp);
      }

      // Wrapped under the language, so the result maps language to dictionary name to timestamp.
      return new Dictionary<string, Dictionary<string, long>> {
      { language, dictionary }
    };
    }
  }
}
