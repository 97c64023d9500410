/*
 * Wraps the app's local SQLite database behind static read and upsert methods for localization
 * dictionaries, users, resources, features and the keyed response tables. Every method opens its
 * own connection from a lazily created LocalDbLauncher, disposes it with using, and takes its SQL
 * text from LocalDbQueries, binding each ? in argument order. Generic methods resolve the table
 * name from the model's mapping, so one code path serves Categories, Packages, Topics and Words.
 * Upserts look a row up first and then either update chosen fields or insert. Failures are logged
 * and turned into null, -1, an empty list or a silent return, except in ClearDataBase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class LocalDbManager
{
    /// <summary>
    /// Created on first access through DbLauncher and then reused for every later call.
    /// </summary>
    private static LocalDbLauncher _dbLauncher;

    private static LocalDbLauncher DbLauncher
    {
        get { return _dbLauncher ?? (_dbLauncher = new LocalDbLauncher()); }
    }

    /// <summary>
    /// Returns the Timestamp stored for one dictionary name and language, or -1 after logging if
    /// the query throws.
    /// </summary>
    public static long GetDictionaryTimestamp(string dictionaryName, string language)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                return conn.ExecuteScalar<long>(LocalDbQueries.Dictionaries.SelectTimestampByKeyAndLanguage, dictionaryName, language);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        return -1;
    }

    /// <summary>
    /// Returns the first row matching key and language, or null when none matches or the query
    /// throws. The query selects only the Value column, so Key, Language and Timestamp on the
    /// returned object keep their default values.
    /// </summary>
    public static DbTableModelDictionary GetDictionary(string key, string language)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tmp = conn.Query<DbTableModelDictionary>(LocalDbQueries.Dictionaries.SelectDictionaryByKeyAndLanguage, key, language);
                return tmp.Count > 0 ? tmp[0] : null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    /// <summary>
    /// Removes every row with this key and language. Errors are only logged, so the caller carries
    /// on as if the delete succeeded.
    /// </summary>
    private static void DeleteDictionary(string dictionaryKey, string language)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                conn.Execute(LocalDbQueries.Dictionaries.DeleteDictionaryByKeyAndLanguage, dictionaryKey, language);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Looks up a user by Id and returns the first match, or null when there is no match or an
    /// error.
    /// </summary>
    public static DbTableModelUsers GetUser(string userId)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tmp = conn.Query<DbTableModelUsers>(LocalDbQueries.Users.SelectById, userId);
                return tmp.Count > 0 ? tmp[0] : null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    /// <summary>
    /// Same first-or-null pattern, keyed by the Resources primary key.
    /// </summary>
    public static DbTableModelResources GetResource(string key)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tmp = conn.Query<DbTableModelResources>(LocalDbQueries.Resources.SelectByKey, key);
                return tmp.Count > 0 ? tmp[0] : null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    /// <summary>
    /// Returns the feature row for a key and language pair, or null when there is none or the query
    /// fails.
    /// </summary>
    public static DbTableModelFeatures GetFeature(string featureId, string lang)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tmp = conn.Query<DbTableModelFeatures>(LocalDbQueries.Features.SelectByKeyAndLang, featureId, lang);
                return tmp.Count > 0 ? tmp[0] : null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return null;
    }

    /// <summary>
    /// Reads every row of the table mapped to TResponseTableModel; for example, DbTableModelWords
    /// maps to "Words" through its Table attribute. AddRange runs only after the query completes,
    /// so on error the returned list is empty.
    /// </summary>
    public static List<TResponseTableModel> GetResponse<TResponseTableModel>() where TResponseTableModel : new()
    {
        var res = new List<TResponseTableModel>();

        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tableMap = conn.GetMapping(typeof(TResponseTableModel));
                var entities = conn.Query<TResponseTableModel>(LocalDbQueries.Entities.SelectByEntity(tableMap.TableName));
                res.AddRange(entities);
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        return res;
    }

    /// <summary>
    /// With a key, returns that row's Timestamp. With key null, returns the Timestamp of the row
    /// with the lowest rowid. Returns -1 when the query throws.
    /// </summary>
    public static long GetResponseTimestamp<TResponseTableModel>(string key = null) where TResponseTableModel : new()
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tableMap = conn.GetMapping(typeof(TResponseTableModel));
                return key != null
                    ? conn.ExecuteScalar<long>(LocalDbQueries.Entities.SelectTimestampByEntityAndKey(tableMap.TableName), key)
                    : conn.ExecuteScalar<long>(LocalDbQueries.Entities.SelectFirstTimestampByEntity(tableMap.TableName));
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        return -1;
    }

    /// <summary>
    /// Maps each requested key that exists in the table to its Timestamp as an invariant-culture
    /// string. For example, keys ("a", "b") with only "a" stored at 1500 give {"a": "1500"}.
    /// Missing keys are left out, and null or empty input yields an empty dictionary. The whole
    /// table is loaded and filtered in memory rather than queried per key.
    /// </summary>
    public static Dictionary<string, string> GetResponseTimestapms<TResponseTableModel>(params string[] keys) where TResponseTableModel : DbTableModelResponse, new()
    {
        if (keys == null || keys.Length == 0)
            return new Dictionary<string, string>();

        // Rows with a null or empty Key are skipped. Key is the primary key, so ToDictionary meets
        // no duplicate keys.
        var entities = GetResponse<TResponseTableModel>().Where(ent => !string.IsNullOrEmpty(ent.Key) && keys.Contains(ent.Key));
        return entities.ToDictionary(ent => ent.Key, ent => ent.Timestamp.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The Dictionaries table has no primary key, so the upsert deletes any earlier row with the
    /// same Key and Language and then inserts the new one.
    /// </summary>
    public static void AddOrUpdateLocalization(DbTableModelDictionary resources)
    {
        try
        {
            // Runs on its own connection and swallows its own errors, so the insert below is
            // attempted regardless.
            DeleteDictionary(resources.Key, resources.Language);

            using (var conn = DbLauncher.GetConnection())
            {
                conn.Insert(resources, typeof(DbTableModelDictionary));
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Upserts each cached entity into the table mapped to TResponseTableModel, matched by Key. For
    /// an existing row only Value and Timestamp are overwritten. Otherwise the entity is inserted
    /// using TResponseTableModel's mapping, so it lands in that table whatever response subclass it
    /// is. An exception ends the loop, so entities after the failing one are not written.
    /// </summary>
    public static void AddOrUpdateResponse<TResponseTableModel>(IEnumerable<DbTableModelResponse> cache)
        where TResponseTableModel : DbTableModelResponse, new()
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tableMap = conn.GetMapping(typeof(TResponseTableModel));
                foreach (var entity in cache)
                {
                    var tmp = conn.Query<TResponseTableModel>(LocalDbQueries.Entities.SelectByEntityAndKey(tableMap.TableName), entity.Key);
                    if (tmp.Count > 0)
                    {
                        var curItem = tmp[0];
                        curItem.Value = entity.Value;
                        curItem.Timestamp = entity.Timestamp;

                        conn.Update(curItem, typeof(TResponseTableModel));
                    }
                    else
                        conn.Insert(entity, typeof(TResponseTableModel));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Upserts features matched on Key plus Language, because Id is an auto-increment surrogate and
    /// the same Key may appear under several languages. Existing rows get new Categories and
    /// Timestamp. New ones are inserted and receive their Id from the database.
    /// </summary>
    public static void AddOrUpdateFeatures(IEnumerable<DbTableModelFeatures> cache)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tableMap = conn.GetMapping(typeof(DbTableModelFeatures));
                foreach (var entitiy in cache)
                {
                    var tmp = conn.Query<DbTableModelFeatures>(
                        LocalDbQueries.Entities.SelectByEntityAndKeyAndLang(tableMap.TableName), entitiy.Key, entitiy.Language);

                    if (tmp.Count > 0)
                    {
                        var curItm = tmp[0];
                        curItm.Categories = entitiy.Categories;
                        curItm.Timestamp = entitiy.Timestamp;
                        conn.Update(curItm, typeof(DbTableModelFeatures));
                    }
                    else
                        conn.Insert(entitiy, typeof(DbTableModelFeatures));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Merges a user record into the stored row with the same Id, where a null field in cache means
    /// keep the stored value. For example, a cache with only OwnedPackages set replaces
    /// OwnedPackages and OwnedPackagesTimestamp and leaves Settings, LearningProgress and
    /// RepetitionVocabularyByFeature untouched. Each timestamp is copied only together with its
    /// field. With no stored row, cache is inserted as given, nulls included.
    /// </summary>
    public static void AddOrUpdateUsers(DbTableModelUsers cache)
    {
        try
        {
            using (var conn = DbLauncher.GetConnection())
            {
                var tmp = conn.Query<DbTableModelUsers>(LocalDbQueries.Users.SelectById, cache.Id);

                if (tmp.Count > 0)
                {
                    var curUser = tmp[0];
                    curUser.Id = cache.Id;

                    if (cache.Settings != null)
                    {
                        curUser.Settings = cache.Settings;
                    }

                    if (cache.OwnedPackages != null)
                    {
                        curUser.OwnedPackages = cache.OwnedPackages;
                        curUser.OwnedPackagesTimestamp = cache.OwnedPackagesTimestamp;
                    }

                    if (cache.LearningProgress != null)
                    {
                        curUser.LearningProgress = cache.LearningProgress;
                        curUser.LearningProgressTimestamp = cache.LearningProgressTimestamp;
                    }

                    if (cache.RepetitionVocabularyByFeature != null)
                    {
                        curUser.RepetitionVocabularyByFeature = cache.RepetitionVocabularyByFeature;
                        curUser.RepetitionVocabularyByFeatureTimestamp = cache.RepetitionVocabularyByFeatureTimestamp;
                    }

                    conn.Update(curUser, typeof(DbTableModelUsers));
                }
                else
                    conn.Insert(cache, typeof(DbTableModelUsers));
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Upserts resources by their Key primary key. An existing row takes Path, Subversion and ETag
    /// from the new entity, so a null Path or ETag here clears the stored one.
    /// </summary>
    public static void AddOrUpdateResource(IEnumerable<DbTableModelResources> res)
	    {
	        try
	        {
	            using (var conn = DbLauncher.GetConnection())
	            {
	                foreach (var entity in res)
	                {
	                    var tmp = conn.Query<DbTableModelResources>(LocalDbQueries.Resources.SelectByKey, entity.Key);
	                    if (tmp.Count > 0)
	                    {
	                        var curItem = tmp[0];
	                        curItem.Path = entity.Path;
	                        curItem.Subversion = entity.Subversion;
	                        curItem.ETag = entity.ETag;

	                        conn.Update(curItem, typeof(DbTableModelResources));
	                    }
	                    else
	                        conn.Insert(entity, typeof(DbTableModelResources));
	                }
	            }
	        }
	        catch (Exception e)
	        {
	            Debug.LogError(e);
	        }
	    }

    /// <summary>
    /// Drops and recreates all eight tables, leaving them empty. It has no try/catch, so a failure
    /// reaches the caller, possibly after some tables are already dropped.
    /// </summary>
    public static void ClearDataBase()
    {
        using (var conn = DbLauncher.GetConnection())
        {
            conn.DropTable<DbTableModelDictionary>();
            conn.DropTable<DbTableModelResources>();
            conn.DropTable<DbTableModelFeatures>();
            conn.DropTable<DbTableModelCategories>();
            conn.DropTable<DbTableModelPackages>();
            conn.DropTable<DbTableModelTopics>();
            conn.DropTable<DbTableModelWords>();
            conn.DropTable<DbTableModelUsers>();

            // Tables are rebuilt from the model classes' attributes, so column changes made in
            // those classes take effect here.
            conn.CreateTable<DbTableModelDictionary>();
            conn.CreateTable<DbTableModelResources>();
            conn.CreateTable<DbTableModelFeatures>();
            conn.CreateTable<DbTableModelCategories>();
            conn.CreateTable<DbTableModelPackages>();
            conn.CreateTable<DbTableModelTopics>();
            conn.CreateTable<DbTableModelWords>();
			conn.CreateTable<DbTableModelUsers>();
        }
    }
}
