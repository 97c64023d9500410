/*
 * Turns server responses into rows of a local database and rebuilds responses from those rows when
 * no fresh response is available. Each SaveToCache overload serializes parts of one response type
 * to JSON strings and hands them to LocalDbManager, and each Load method reads those rows back and
 * deserializes them. UpdateAndRetrieveFromCache and LoadFromCache choose an overload by the
 * generic type argument: a non-null response is stored and returned unchanged, and a null one is
 * rebuilt from the cache. Packages are regrouped by feature through the cached categories and
 * features, so package loading relies on those tables being filled by the categories save.
 */
namespace Dramevio.Common.Caching
{


using UnityEngine;


using System;

using System.Collections.Generic;
using System.Linq;



/// <summary>
/// Dispatch here compares typeof(TResponseType) with fixed response types, so it goes by the static
/// type argument and not by the runtime type of the object passed in.
/// </summary>
public static class ResponseCaching
{
    // CACHING

    /// <summary>
    /// Сохраняет ответ от сервера
    /// </summary>
    /// <param name="response">Ответ с сервера</param>
    public static void SaveToCache(Requests.Remote.TopicsResponse response)
    {
        // Each topic becomes one row keyed by its dictionary key and stamped with that topic's own
        // timestamp. All rows go to the database in a single call after the loop.
        List<DbTableModelResponse> responseTableModels = new List<DbTableModelResponse>();

        foreach (KeyValuePair<string, Requests.Remote.TopicsResponse.TopicData> topic in response.topics)
        {
            responseTableModels.Add(new DbTableModelTopics()
            {
                Key = topic.Key,
                Value = Utils.Json.SerializeToString(topic.Value, prettyPrint: true),
                Timestamp = topic.Value.timestamp
            });
        }

        LocalDbManager.AddOrUpdateResponse<DbTableModelTopics>(responseTableModels);
    }

    /// <summary>
    /// Сохраняет ответ от сервера
    /// </summary>
    /// <param name="response">Ответ с сервера</param>
    public static void SaveToCache(Requests.Remote.PackagesResponse response)
    {
        List<DbTableModelResponse> responseTableModels = new List<DbTableModelResponse>();

        // Packages arrive nested as feature, then package key, then data. Only the inner level is
        // stored, so the feature grouping is lost here and LoadPackagesFromCache rebuilds it from
        // the cached categories.
        foreach (KeyValuePair<string, Dictionary<string, Requests.Remote.PackagesResponse.PackageData>> catPackages in response.packagesByFeatures)
        {
            foreach (KeyValuePair<string, Requests.Remote.PackagesResponse.PackageData> categories in catPackages.Value)
            {
                // Unlike topics and words, every package row gets the one shared
                // packagesByFeaturesTimestamp rather than a per-item timestamp.
                responseTableModels.Add(new DbTableModelPackages()
                {
                    Key = categories.Key,
                    Value = Utils.Json.SerializeToString(categories.Value, prettyPrint: true),
                    Timestamp = response.packagesByFeaturesTimestamp
                });
            }
        }

        LocalDbManager.AddOrUpdateResponse<DbTableModelPackages>(responseTableModels);
    }

    /// <summary>
    /// Сохраняет ответ от сервера
    /// </summary>
    /// <param name="response">Ответ с сервера</param>
    public static void SaveToCache(Requests.Remote.CategoriesResponse response, long featuresTimestamp)
    {
        // tableList holds a row for every category in the response, keyed by category id. Only the
        // ids later collected into updateCategories are written. Dictionary.Add throws if the same
        // category id appears twice, even under two different languages.
        Dictionary<string, DbTableModelResponse> tableList = new Dictionary<string, DbTableModelResponse>();
        List<string> updateCategories = new List<string>();
        // Keyed by (feature id, language). Each value becomes that feature's stored category list.
        Dictionary<KeyValuePair<string, string>, List<string>> newFeatures = new Dictionary<KeyValuePair<string, string>, List<string>>();
        // Maps a category id to its direct subcategory ids. It is filled across languages as the
        // outer loop runs.
        Dictionary<string, List<string>> cachedCategories = new Dictionary<string, List<string>>();

        foreach (var lang in response.categoriesByFeatures)
        {
            foreach (var cat in lang.Value.categories)
            {
                tableList.Add(cat.Key, new DbTableModelCategories()
                {
                    Key = cat.Key,
                    Value = Utils.Json.SerializeToString(cat.Value, prettyPrint: true),
                    Timestamp = response.categoriesByFeaturesTimestamp
                });

                // Categories whose subCategories is null add no expansion entries.
                if (cat.Value.subCategories != null)
                {
                    cachedCategories.Add(cat.Key, cat.Value.subCategories.ToList());
                }
            }

            // This loop runs after the categories loop for the same language, so every category of
            // the current language is already in cachedCategories when its features are expanded.
            foreach (var cat in lang.Value.categoryIds)
            {
                KeyValuePair<string, string> featureKey = new KeyValuePair<string, string>(cat.Key, lang.Key);
                if (!newFeatures.ContainsKey(featureKey))
                {
                    newFeatures.Add(featureKey, new List<string>());
                }

                newFeatures[featureKey].AddRange(cat.Value);
                // Adds only direct children, one level deep. Example: feature f lists [a, b], a
                // has subCategories [c], and c has [d]. The list becomes [a, b, c], and d is left
                // out.
                foreach (var id in cat.Value)
                {
                    if (cachedCategories.ContainsKey(id))
                    {
                        newFeatures[featureKey].AddRange(cachedCategories[id]);
                    }
                }

                // Distinct removes ids that are both listed directly and reached as a child,
                // keeping first-seen order.
                newFeatures[featureKey] = newFeatures[featureKey].Distinct().ToList();
            }
        }

        // Union of all feature lists. A category that no feature references, directly or as a
        // direct child, is not written. An id that a feature references but that has no entry in
        // tableList makes the indexer on the next line throw KeyNotFoundException.
        updateCategories.AddRange(newFeatures.Aggregate(new List<string>(), (ids, catIds) => ids.Union(catIds.Value).ToList()));

        {
            List<DbTableModelResponse> tableModelsList = updateCategories.Select(id => tableList[id]).ToList();
            LocalDbManager.AddOrUpdateResponse<DbTableModelCategories>(tableModelsList);
            // One feature row per (feature, language), holding its expanded category list as JSON
            // and the featuresTimestamp passed in by the caller.
            LocalDbManager.AddOrUpdateFeatures(newFeatures.Select(feature =>
                new DbTableModelFeatures()
                {
                    Key = feature.Key.Key,
                    Language = feature.Key.Value,
                    Categories = Utils.Json.SerializeToString(feature.Value, prettyPrint: true),
                    Timestamp = featuresTimestamp
                }));
        }
    }

    /// <summary>
    /// Сохраняет ответ от сервера
    /// </summary>
    /// <param name="response">Ответ с сервера</param>
    public static void SaveToCache(Requests.Remote.WordsIndependentResponse response)
    {
        List<DbTableModelResponse> responseTableModels = new List<DbTableModelResponse>();

        foreach (KeyValuePair<string, Requests.Remote.WordsIndependentResponse.Word> word in response.localeIndependentWords)
        {
            responseTableModels.Add(new DbTableModelWords()
            {
                Key = word.Key,
                Value = Utils.Json.SerializeToString(word.Value, prettyPrint: true),
                Timestamp = word.Value.timestamp
            });
        }

        LocalDbManager.AddOrUpdateResponse<DbTableModelWords>(responseTableModels);
    }

    /// <summary>
    /// Only Id and the two owned-package fields are set on the user object. The other user fields
    /// keep their default values in the object sent to AddOrUpdateUsers.
    /// </summary>
    public static void SaveToCache(Requests.Remote.OwnedPackagesResponse response, string userId)
    {
        DbTableModelUsers user = new DbTableModelUsers()
        {
            Id = userId,
            OwnedPackages = Utils.Json.SerializeToString(response.ownedPackages, prettyPrint: true),
            OwnedPackagesTimestamp = response.ownedPackagesTimestamp
        };
        LocalDbManager.AddOrUpdateUsers(user);
    }

    /// <summary>
    /// Same pattern as owned packages, filling only the learning-progress fields of the user row.
    /// </summary>
    public static void SaveToCache(Requests.Remote.LearningProgressResponse response, string userId)
    {
        DbTableModelUsers user = new DbTableModelUsers()
        {
            Id = userId,
            LearningProgress = Utils.Json.SerializeToString(response.learningProgress, prettyPrint: true),
            LearningProgressTimestamp = response.learningProgressTimestamp
        };
        LocalDbManager.AddOrUpdateUsers(user);
    }

    /// <summary>
    /// Same pattern again, for the repetition vocabulary fields.
    /// </summary>
    public static void SaveToCache(Requests.Remote.RepetitionVocabularyByFeatureResponse response, string userId)
    {
        DbTableModelUsers user = new DbTableModelUsers()
        {
            Id = userId,
            RepetitionVocabularyByFeature = Utils.Json.SerializeToString(response.repetitionVocabulary, prettyPrint: true),
            RepetitionVocabularyByFeatureTimestamp = response.repetitionVocabularyTimestamp
        };
        LocalDbManager.AddOrUpdateUsers(user);
    }

    /// <summary>
    /// Сохраняет ответ от сервера при наличии затем возвращает из кэша
    /// </summary>
    /// <param name="response">Ответ с сервера</param>
    public static TResponseType UpdateAndRetrieveFromCache<TResponseType>(TResponseType response, string userId)
        where TResponseType: class
    {
        // A response of a type not listed below is not stored, but LoadFromCache still returns it
        // because it is non-null.
        Type type = typeof(TResponseType);
        if (response != null)
        {
            if (type == typeof(Requests.Remote.TopicsResponse))
                SaveToCache(response as Requests.Remote.TopicsResponse);
            else if (type == typeof(Requests.Remote.PackagesResponse))
                SaveToCache(response as Requests.Remote.PackagesResponse);
            else if (type == typeof(Requests.Remote.CategoriesResponse))
                SaveToCache(response as Requests.Remote.CategoriesResponse, 0);
            else if (type == typeof(Requests.Remote.WordsIndependentResponse))
                SaveToCache(response as Requests.Remote.WordsIndependentResponse);
            else if (type == typeof(Requests.Remote.OwnedPackagesResponse))
                SaveToCache(response as Requests.Remote.OwnedPackagesResponse, userId);
            else if (type == typeof(Requests.Remote.LearningProgressResponse))
                SaveToCache(response as Requests.Remote.LearningProgressResponse, userId);
            else if (type == typeof(Requests.Remote.RepetitionVocabularyByFeatureResponse))
                SaveToCache(response as Requests.Remote.RepetitionVocabularyByFeatureResponse, userId);
        }

        // After a save the response is non-null, so LoadFromCache returns it as is. The cache is
        // read only when the server gave nothing.
        return LoadFromCache(response, userId);
    }

    public static TResponseType LoadFromCache<TResponseType>(TResponseType response, string userId)
    where TResponseType : class
    {
        // A fresh response always wins over the cache.
        if (response != null)
            return response;

        Type type = typeof(TResponseType);
        if (type == typeof(Requests.Remote.TopicsResponse))
        {
            return LoadTopicsFromCache() as TResponseType;
        }
        else if (type == typeof(Requests.Remote.PackagesResponse))
        {
            return LoadPackagesFromCache() as TResponseType;
        }
        else if (type == typeof(Requests.Remote.CategoriesResponse))
        {
            return LoadCategoriesFromCache() as TResponseType;
        }
        else if (type == typeof(Requests.Remote.WordsIndependentResponse))
        {
            return LoadWordsFromCache() as TResponseType;
        }
        else if (type == typeof(Requests.Remote.OwnedPackagesResponse))
        {
            return LoadOwnedPackagesFromCache(userId) as TResponseType;
        }
        else if (type == typeof(Requests.Remote.LearningProgressResponse))
        {
            return LoadLearningProgressFromCache(userId) as TResponseType;
        }
        else if (type == typeof(Requests.Remote.RepetitionVocabularyByFeatureResponse))
        {
            return LoadRepetitionVocabularyByFeatureFromCache(userId) as TResponseType;
        }

        // Reached only with a null response of an unlisted type. The caller then gets null.
        UnityEngine.Debug.LogWarning(string.Format("Unknown response type - {0}! Unable to load from cache!", typeof(TResponseType).Name));
        return null;
    }

    /// <summary>
    /// Возвращает сохраненный ответ от сервера
    /// </summary>
    /// <returns>Кэшированный ответ с сервера</returns>
    public static Requests.Remote.TopicsResponse LoadTopicsFromCache()
    {
        Requests.Remote.TopicsResponse response = new Requests.Remote.TopicsResponse();

        // Only topics is filled. The other members of the new response keep their defaults.
        response.topics = LocalDbManager.GetResponse<DbTableModelTopics>()
            .ToDictionary(wmodel => wmodel.Key, wmodel => Utils.Json.DeserializeFromString<Requests.Remote.TopicsResponse.TopicData>(wmodel.Value));

        return response;
    }

    /// <summary>
    /// Возвращает сохраненный ответ от сервера
    /// </summary>
    /// <returns>Кэшированный ответ с сервера</returns>
    public static Requests.Remote.PackagesResponse LoadPackagesFromCache()
    {
        // Packages were stored without their feature, so the category and feature tables are read
        // first to recover it.
        Requests.Remote.CategoriesResponse categories = LoadCategoriesFromCache();
        Dictionary<string, string> packagesToFeatures = CreatePackagesToFeaturesMapping(categories);

        Requests.Remote.PackagesResponse response = new Requests.Remote.PackagesResponse();
        // Row keys are unique, so the ToDictionary keys are unique too. Each package is then
        // grouped under its feature id and rebuilt into the nested shape. Example: rows p1 and p2
        // both mapped to f1 give {f1: {p1, p2}}. A cached package absent from packagesToFeatures
        // makes the indexer throw.
        response.packagesByFeatures = LocalDbManager.GetResponse<DbTableModelPackages>()
            .ToDictionary(pac => pac.Key, pac => Utils.Json.DeserializeFromString<Requests.Remote.PackagesResponse.PackageData>(pac.Value))
            .GroupBy(pac => packagesToFeatures[pac.Key])
            .ToDictionary(
                pac => pac.Key, 
                pac => pac.Aggregate(
                    new Dictionary<string, Requests.Remote.PackagesResponse.PackageData>(), 
                    (dict, kv) => {
                        dict.Add(kv.Key, kv.Value);
                        return dict;
                    }
                )
            );
        // The response timestamp comes from the package table as a whole, not from individual
        // rows.
        response.packagesByFeaturesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelPackages>();

        return response;
    }

    /// <summary>
    /// Builds a package id to feature id map in three passes per language, using catToFeatures as
    /// an intermediate category id to feature id map. Example: feature f lists [a], a has
    /// subCategories [c], and c has packages [p]. Pass one maps a to f, pass two maps c to f, and
    /// pass three maps p to f.
    /// </summary>
    private static Dictionary<string, string> CreatePackagesToFeaturesMapping(Requests.Remote.CategoriesResponse categories)
    {
        Dictionary<string, string> catToFeatures = new Dictionary<string, string>();
        Dictionary<string, string> pacToFeatures = new Dictionary<string, string>();
        // Both maps are shared across languages, so an id mapped in one language is skipped or, in
        // the first pass, rejected by Add in a later one.
        foreach (var lang in categories.categoriesByFeatures)
        {
            foreach (var cat in lang.Value.categoryIds)
            {
                foreach (var id in cat.Value)
                {
                    // Add throws if a category id is listed under two features.
                    catToFeatures.Add(id, cat.Key);
                }

                // Requires every listed id to exist in this language's categories. A null package
                // list counts as empty.
                IEnumerable<string> getPacIds(string id)
                {
                    return lang.Value.categories[id].packages ?? Enumerable.Empty<string>();
                }
                // Add throws if the same package belongs to categories of two different features.
                foreach (var pac in cat.Value.SelectMany(getPacIds))
                {
                    pacToFeatures.Add(pac, cat.Key);
                }
            }

            // Дети
            foreach (var cat in lang.Value.categories)
            {
                if (cat.Value.subCategories == null)
                {
                    continue;
                }

                foreach (var child in cat.Value.subCategories)
                {
                    if (!catToFeatures.ContainsKey(child))
                    {
                        // The parent must already be mapped, or the indexer throws. With cached
                        // data this holds because features were saved with their direct children
                        // expanded.
                        catToFeatures.Add(child, catToFeatures[cat.Key]);
                    }
                }
            }

            // Пакеты
            foreach (var cat in lang.Value.categories)
            {
                if (cat.Value.packages == null)
                {
                    continue;
                }

                foreach (var pac in cat.Value.packages)
                {
                    if (!pacToFeatures.ContainsKey(pac))
                    {
                        // Packages not reached in the first pass take the feature of the category
                        // that contains them.
                        pacToFeatures.Add(pac, catToFeatures[cat.Key]);
                    }
                }
            }
        }

        return pacToFeatures;
    }

    /// <summary>
    /// Возвращает сохраненный ответ от сервера
    /// </summary>
    /// <returns>Кэшированный ответ с сервера</returns>
    public static Requests.Remote.CategoriesResponse LoadCategoriesFromCache()
    {
        // All cached categories by id, independent of language. Each language below picks the ones
        // its features list.
        Dictionary<string, Requests.Remote.CategoriesResponse.CategoryData> cachedCategories = LocalDbManager.GetResponse<DbTableModelCategories>()
            .ToDictionary(wmodel => wmodel.Key, wmodel => Utils.Json.DeserializeFromString<Requests.Remote.CategoriesResponse.CategoryData>(wmodel.Value));

        // Получение пар id категорий к id функционала
        var featureList = LocalDbManager.GetResponse<DbTableModelFeatures>()
                                        .ToDictionary(
                                            feature => new KeyValuePair<string, string>(feature.Key, feature.Language),
                                            feature => Utils.Json.DeserializeFromString<List<string>>(feature.Categories)
                                        )
                                        .GroupBy(feature => feature.Key.Value);

        // Создание
        Requests.Remote.CategoriesResponse ret = new Requests.Remote.CategoriesResponse();
        // One entry per language. categories is built from every id listed by that language's
        // features, and each id must be present in cachedCategories. ToDictionary throws if two
        // features of the same language list the same id. The rebuilt categoryIds contain the
        // expanded lists stored on save, so they include direct subcategories that the server's
        // own categoryIds may not have listed.
        ret.categoriesByFeatures = featureList.ToDictionary(
            grouping => grouping.Key,
            grouping =>
            {
                // Создение sub-объекткова, объединедняющего все словари
                // с данными с сервера в один для каждой категории
                Requests.Remote.CategoriesResponse.Categories catData = new Requests.Remote.CategoriesResponse.Categories()
                {
                    categories = grouping.SelectMany(ft => ft.Value).ToDictionary(cat => cat, cat => cachedCategories[cat]),
                    categoryIds = grouping.ToDictionary(ft => ft.Key.Key, ft => ft.Value)
                };

                return catData;
            }
        );
        // The timestamp is read from the category table, not from the feature rows.
        ret.categoriesByFeaturesTimestamp = LocalDbManager.GetResponseTimestamp<DbTableModelCategories>();

        return ret;
    }

    /// <summary>
    /// Возвращает сохраненный ответ от сервера
    /// </summary>
    /// <returns>Кэшированный ответ с сервера</returns>
    public static Requests.Remote.WordsIndependentResponse LoadWordsFromCache()
    {
        Requests.Remote.WordsIndependentResponse response = new Requests.Remote.WordsIndependentResponse();

        // Like topics, only the words dictionary is filled. Each entry keeps the timestamp
        // serialized inside its JSON.
        response.localeIndependentWords = LocalDbManager.GetResponse<DbTableModelWords>()
            .ToDictionary(wmodel => wmodel.Key, wmodel => Utils.Json.DeserializeFromString<Requests.Remote.WordsIndependentResponse.Word>(wmodel.Value));

        return response;
    }

    public static Requests.Remote.OwnedPackagesResponse LoadOwnedPackagesFromCache(string userId)
    {
        // A missing user row is replaced by an empty placeholder with only Id set. A null JSON
        // field is passed to the deserializer as an empty string.
        DbTableModelUsers user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers { Id = userId };
        return new Requests.Remote.OwnedPackagesResponse
        {
            ownedPackages = Utils.Json.DeserializeFromString<Dictionary<string, Requests.Remote.OwnedPackagesResponse.PackageOwnershipData>>(user.OwnedPackages ?? string.Empty),
            ownedPackagesTimestamp = (long)user.OwnedPackagesTimestamp
        };
    }

    public static Requests.Remote.LearningProgressResponse LoadLearningProgressFromCache(string userId)
    {
        // Same fallback as owned packages, applied to the learning-progress fields.
        DbTableModelUsers user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers { Id = userId };
        return new Requests.Remote.LearningProgressResponse
        {
            learningProgress = Utils.Json.DeserializeFromString<Dictionary<string, Requests.Remote.LearningProgressResponse.PackageProgress>>(user.LearningProgress ?? string.Empty),
            learningProgressTimestamp = (long)user.LearningProgressTimestamp
        };
    }

    public static Requests.Remote.RepetitionVocabularyByFeatureResponse LoadRepetitionVocabularyByFeatureFromCache(string userId)
    {
        // Same fallback again, applied to the repetition vocabulary fields.
        DbTableModelUsers user = LocalDbManager.GetUser(userId) ?? new DbTableModelUsers { Id = userId };
        return new Requests.Remote.RepetitionVocabularyByFeatureResponse
        {
            repetitionVocabulary = Utils.Json.DeserializeFromString<Requests.Remote.RepetitionVocabularyByFeatureResponse.RepetitionVocabulary>(user.RepetitionVocabularyByFeature ?? string.Empty),
            repetitionVocabularyTimestamp = (long)user.RepetitionVocabularyByFeatureTimestamp
        };
    }
}

}
