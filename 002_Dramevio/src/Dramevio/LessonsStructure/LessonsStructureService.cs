/*
 * Builds the Category → Package → Lesson tree the app works with, either from emulated settings or
 * from remote category and package responses. LoadLessonsStructure builds the tree from the remote
 * responses only on its first call and caches it in _categories. On every call it then reapplies
 * ownership and learning progress onto that same cached tree. The remote path keeps only
 * categories for the default locale, only packages from configured features that are also
 * predefined, and only lessons that the local lesson settings mark enabled. Each child holds a
 * reference to its parent, so change events raised by lessons bubble up through packages to
 * categories.
 */
using Dramevio.Common.Localization.Features;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Tasks.Legacy;
using Dramevio.Core;
using Dramevio.LessonsStructure.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.LessonsStructure
{
    public class LessonsStructureService
    {
        /// <summary>
        /// Key used to pick categories from the per-locale response; it is compared through the
        /// enum's ToString, so "en_US" must be the response key.
        /// </summary>
        private const LanguageCode _DEFAULT_CATEGORY_LOCALE = LanguageCode.en_US;
        /// <summary>
        /// Cached tree, null until the first LoadLessonsStructure call builds it; later calls
        /// mutate these same objects.
        /// </summary>
        private List<Category> _categories;
        /// <summary>
        /// Becomes true after the first LoadLessonsStructure call. It blocks rebuilding and changes
        /// how null ownership data is handled.
        /// </summary>
        private bool _structureLoaded = false;
        /// <summary>
        /// Re-read on every load, but only the first-load build consults it.
        /// </summary>
        private Dictionary<string, TopicsResponse.LessonData> _lessonSettings;

        public LessonsStructureService()
        {
        }

        /// <summary>
        /// Builds a tree purely from AppSettings.EmulatedStructure, with every lesson implemented,
        /// owned, not free and unlocked. The result is not stored in _categories. Lessons are
        /// grouped by topic name, packages look up their lessons by package name, and categories
        /// look up their packages by category name. Every emulated package name must therefore
        /// equal some lesson's topic name, and every category name some package's category name, or
        /// the dictionary indexers throw KeyNotFoundException.
        /// </summary>
        public List<Category> LoadEmulatedStructure()
        {
            var structure = new List<Category>();

            var lessons = new Dictionary<string, List<Lesson>>();
            foreach (var emLesson in AppSettings.Instance.EmulatedStructure.Lessons)
            {
                var lesson = new Lesson()
                {
                    Icon = "l" + emLesson.id,
                    Id = emLesson.id,
                    IsFree = false,
                    IsImplemented = true,
                    LockedByOrder = false,
                    Name = emLesson.lessonName,
                    Order = emLesson.order,
                    Owned = true,
                    Title = emLesson.lessonName
                };

                // Topic name is the grouping key that package names are later matched against.
                if (!lessons.ContainsKey(emLesson.topicName))
                {
                    lessons.Add(emLesson.topicName, new List<Lesson>());
                }
                lessons[emLesson.topicName].Add(lesson);
            }

            var packages = new Dictionary<string, List<Package>>();
            foreach (var emPackage in AppSettings.Instance.EmulatedStructure.Packages)
            {
                // Expiry is 1000 days ahead, encoded with ToBinary, the same encoding
                // UpdateLessonsOwnership decodes with DateTime.FromBinary.
                var package = new Package()
                {
                    DaysLeft = 1000,
                    ExpirationDate = DateTime.Now.Add(TimeSpan.FromDays(1000)).ToBinary(),
                    Id = emPackage.packageName,
                    Icon = "p" + emPackage.id,
                    Lessons = lessons[emPackage.packageName],
                    Name = emPackage.packageName,
                    Owned = true
                };

                // Only the group whose key equals package.Id matches. That is the same list
                // assigned to Lessons above, so each of its lessons gets its back-reference.
                foreach (var topicPackage in lessons)
                {
                    if (topicPackage.Key == package.Id)
                    {
                        topicPackage.Value.ForEach((l) =>
                        {
                            l.ParentPackage = package;
                        });
                    }
                }

                // Packages grouped by category name for the category pass below.
                if (!packages.ContainsKey(emPackage.categoryName))
                {
                    packages.Add(emPackage.categoryName, new List<Package>());
                }
                packages[emPackage.categoryName].Add(package);
            }

            // ParentCategory is assigned only after the packages were built, so change events from
            // their initializers never reached a category.
            foreach (var emCategory in AppSettings.Instance.EmulatedStructure.Categories)
            {
                var category = new Category()
                {
                    Enabled = true,
                    Icon = "c" + emCategory.id,
                    Id = emCategory.categoryName,
                    Name = emCategory.categoryName,
                    Packages = packages[emCategory.categoryName]
                };

                structure.Add(category);

                foreach (var categoryPackage in packages)
                {
                    if (categoryPackage.Key == emCategory.categoryName)
                    {
                        categoryPackage.Value.ForEach((p) =>
                        {
                            p.ParentCategory = category;
                        });
                    }
                }
            }

            return structure;
        }

        /// <summary>
        /// Ignores the categories and packages arguments after the first call, because the tree is
        /// built only once. Ownership is applied before progress, and the loaded flag is set last.
        /// UpdateLessonsOwnership reads that flag to decide whether null ownership data resets
        /// everything, so on the first call it must still be false.
        /// </summary>
        public List<Category> LoadLessonsStructure(
            CategoriesResponse categories, PackagesResponse packages,
            Dictionary<string, OwnedPackagesResponse.PackageOwnershipData> ownedPackagesData,
            Dictionary<string, LearningProgressResponse.PackageProgress> learningProgress)
        {
            _lessonSettings = App.Instance.LessonsSettings.lessons;

            if (!_structureLoaded)
            {
                _categories = LoadLessonsDataRemote(_lessonSettings, categories, packages);
            }

            // Returns the same list it was given, so this only mutates the cached objects.
            _categories = UpdateLessonsOwnership(_categories, ownedPackagesData);
            UpdateLessonProgressData(learningProgress);

            // Set only after ownership is applied, so a first call with null ownership data still
            // marks every package unowned.
            _structureLoaded = true;

            return _categories;
        }

        /// <summary>
        /// Touches only enabled categories. With null or empty progress, every lesson's Score
        /// becomes 0, but PassedCount, Points and OrderByLesson are left as they were. Otherwise, a
        /// package found by Id gets its lessons' scores and pass counts, or zeros for lessons that
        /// have no entry, plus its Points and OrderByLesson. A package without an entry only has
        /// its lesson scores zeroed. Score setters raise change events that bubble to the package
        /// and category.
        /// </summary>
        private void UpdateLessonProgressData(Dictionary<string, LearningProgressResponse.PackageProgress> learningProgress)
        {
            // Count() on the dictionary; a response with no packages takes the same reset path as
            // a missing one.
            if (learningProgress == null || learningProgress.Count() == 0)
            {
                foreach (Category category in _categories.FindAll((Category c) => { return c.Enabled; }))
                {
                    foreach (Package package in category.Packages)
                    {
                        package.Lessons.ForEach((l) =>
                        {
                            l.Score = 0;
                        });
                    }
                }
                return;
            }

            foreach (Category category in _categories.FindAll((Category c) => { return c.Enabled; }))
            {
                foreach (Package package in category.Packages)
                {
                    LearningProgressResponse.PackageProgress packageProgress;
                    // Progress is keyed by package Id.
                    if (learningProgress.TryGetValue(package.Id, out packageProgress))
                    {
                        foreach (Lesson lesson in package.Lessons)
                        {
                            LearningProgressResponse.LessonProgress lessonProgress;
                            // Per-lesson progress is keyed by lesson Id inside the package entry.
                            if (packageProgress.LessonsNormProgresses.TryGetValue(lesson.Id, out lessonProgress))
                            {
                                lesson.Score = lessonProgress.maxScore;
                                lesson.PassedCount = lessonProgress.numPassed;
                            }
                            else
                            {
                                // Lessons absent from the package's progress are reset, so stale
                                // values from an earlier load don't survive.
                                lesson.Score = 0;
                                lesson.PassedCount = 0;
                            }
                        }

                        package.OrderByLesson = packageProgress.OrderByLesson;
                        package.Points = packageProgress.Points;
                    }
                    else
                    {
                        package.Lessons.ForEach((l) =>
                        {
                            l.Score = 0;
                        });
                    }
                }
            }
        }

        /// <summary>
        /// With ownership data, a package is owned only if it has an entry whose expiry, decoded
        /// with DateTime.FromBinary, lies after now in UTC. For example, an entry that expired
        /// yesterday leaves ExpirationDate set but Owned false. Lessons copy their package's Owned.
        /// With null data, everything is marked unowned on the first load only; later loads keep
        /// the previous ownership.
        /// </summary>
        private List<Category> UpdateLessonsOwnership(List<Category> lessonsStructure, Dictionary<string, OwnedPackagesResponse.PackageOwnershipData> ownedPackagesData)
        {
            if (ownedPackagesData != null)
            {
                foreach (Category category in lessonsStructure)
                {
                    foreach (Package package in category.Packages)
                    {
                        OwnedPackagesResponse.PackageOwnershipData packageData;
                        // Ownership entries are keyed by package Id.
                        if (ownedPackagesData.TryGetValue(package.Id, out packageData))
                        {
                            package.ExpirationDate = packageData.expires;
                            package.Owned = DateTime.FromBinary(packageData.expires).ToUniversalTime() > DateTime.UtcNow;
                        }
                        else
                        {
                            package.Owned = false;
                        }

                        package.Lessons.ForEach((l) =>
                        {
                            l.Owned = package.Owned;
                        });
                    }
                }
            }
            else
            {
                // After the first load, null data leaves the ownership values from earlier calls
                // unchanged.
                if (!_structureLoaded)
                {
                    foreach (Category category in lessonsStructure)
                    {
                        foreach (Package package in category.Packages)
                        {
                            package.Owned = false;

                            package.Lessons.ForEach((l) =>
                            {
                                l.Owned = false;
                            });
                        }
                    }
                }
            }

            return lessonsStructure;
        }

        /// <summary>
        /// Picks the default-locale categories, or an empty set when that locale is missing, which
        /// yields an empty tree. For each configured feature present in the response, it keeps only
        /// package ids listed in PredefinedPackages. It appends each kept id to
        /// App.Instance.PackagesByFeatures, creating that feature's list on first use, and collects
        /// the package data for ExtractStucture. A package id kept under two features makes
        /// Dictionary.Add throw.
        /// </summary>
        private List<Category> LoadLessonsDataRemote(Dictionary<string, TopicsResponse.LessonData> lessons, CategoriesResponse categoriesStructure, PackagesResponse packagesStructure)
        {
            Dictionary<string, CategoriesResponse.Categories> categoriesByFeatures = categoriesStructure.categoriesByFeatures;
            CategoriesResponse.Categories buferCategoriesForDefaultLocale;
            if (!categoriesByFeatures.TryGetValue(
                _DEFAULT_CATEGORY_LOCALE.ToString(), out buferCategoriesForDefaultLocale))
            {
                buferCategoriesForDefaultLocale = new CategoriesResponse.Categories()
                {
                    categoryIds = new Dictionary<string, List<string>>(),
                    categories = new Dictionary<string, CategoriesResponse.CategoryData>()
                };
            }

            Dictionary<string, PackagesResponse.PackageData> buferPackages =
                new Dictionary<string, PackagesResponse.PackageData>();
            foreach (AppSettings.FeatureSettings feature in AppSettings.Instance.Features)
            {
                string featureId = feature.FeatureId.ToString();
                if (packagesStructure.packagesByFeatures.ContainsKey(
                    featureId))
                {
                    Dictionary<string, PackagesResponse.PackageData> packagesFeature =
                        packagesStructure.packagesByFeatures[featureId];
                    foreach (KeyValuePair<string, PackagesResponse.PackageData> package in packagesFeature)
                    {
                        if (AppSettings.Instance.PredefinedPackages.Contains(package.Key))
                        {
                            if (App.Instance.PackagesByFeatures.ContainsKey(featureId))
                            {
                                App.Instance.PackagesByFeatures[featureId].Add(
                                    package.Key);
                            }
                            else
                            {
                                App.Instance.PackagesByFeatures.Add(
                                    featureId,
                                    new List<string> { package.Key });
                            }
                            buferPackages.Add(package.Key, package.Value);
                        }
                    }
                }
            }

            // Only the filtered packages are passed on, so category package ids outside them are
            // dropped there.
            List<Category> structureModel = ExtractStucture(buferCategoriesForDefaultLocale, buferPackages, lessons);

            return structureModel;
        }

        /// <summary>
        /// Flattens all categoryIds groups, in dictionary enumeration order, into one list. Each
        /// id's index in that list becomes its Order. Ids without category data are skipped but
        /// still use up an index: ids [a, b, c] with b missing give Orders 0 and 2.
        /// </summary>
        private List<Category> ExtractStucture(
        CategoriesResponse.Categories categoriesData,
        Dictionary<string, PackagesResponse.PackageData> packages,
        Dictionary<string, TopicsResponse.LessonData> localLessonsData)
        {
            List<Category> categories = new List<Category>();

            List<string> categoriesIds = new List<string>();
            // Group keys are discarded; only the concatenated ids matter.
            foreach (KeyValuePair<string, List<string>> category in categoriesData.categoryIds)
            {
                categoriesIds.AddRange(category.Value);
            }

            for (int i = 0; i < categoriesIds.Count; i++)
            {
                CategoriesResponse.CategoryData categoryData;
                string categoryId = categoriesIds[i];
                if (categoriesData.categories.TryGetValue(
                    categoryId, out categoryData))
                {
                    Category category = new Category()
                    {
                        Id = categoryId,
                        Name = categoryData.name,
                        Icon = "c" + categoryId,
                        Order = i,
                        Packages = new List<Package>(),
                        Enabled = true
                    };
                    category.Packages = ExtractPackages(
                        categoryData.packages, packages, category, localLessonsData);
                    categories.Add(category);
                }
            }

            return categories;
        }

        /// <summary>
        /// Follows the order of the category's package id array. Ids missing from the filtered
        /// packages are skipped while still using up their index as Order. OrderByLesson starts
        /// false, so a later progress update that sets it to true triggers the first lock
        /// computation.
        /// </summary>
        private List<Package> ExtractPackages(
            string[] packagesIds,
            Dictionary<string, PackagesResponse.PackageData> packages,
            Category parentCategory,
            Dictionary<string, TopicsResponse.LessonData> localLessonsData)
        {
            List<Package> categoryPackages = new List<Package>();
            for (int i = 0; i < packagesIds.Length; i++)
            {
                PackagesResponse.PackageData packageData;
                if (packages.TryGetValue(packagesIds[i], out packageData))
                {
                    Package package = new Package()
                    {
                        Id = packagesIds[i],
                        Name = packageData.name,
                        Icon = "p" + packagesIds[i],
                        Order = i,
                        ParentCategory = parentCategory,
                        OrderByLesson = false
                    };

                    package.Lessons = ExtractLessons(packageData.topicIds, packageData.topics, localLessonsData, package);
                    categoryPackages.Add(package);
                }
            }
            return categoryPackages;
        }

        /// <summary>
        /// Each topic can yield several lessons. All of them take the topic's name and the topic's
        /// index j as Order, so lessons of one topic share an Order. A lesson is kept only if the
        /// local settings contain it and mark it enabled. For example, topicIds [t0, t1] where t1
        /// holds lessons x and y give both x and y Order 1.
        /// </summary>
        private List<Lesson> ExtractLessons(string[] topicIds, Dictionary<string, PackagesResponse.PackageData.Topic> topics,
        Dictionary<string, TopicsResponse.LessonData> localLessonsData, Package parentPackage)
        {
            List<Lesson> lessonList = new List<Lesson>();
            for (int j = 0; j < topicIds.Length; j++)
            {
                PackagesResponse.PackageData.Topic topic;
                if (topics.TryGetValue(topicIds[j], out topic))
                {
                    foreach (string lessonsId in topic.lessons)
                    {
                        TopicsResponse.LessonData localLessonData =
                            localLessonsData.ContainsKey(lessonsId) ? localLessonsData[lessonsId] : null;

                        // Because of this check, IsImplemented is always true for the lessons
                        // created here.
                        if (localLessonData != null && localLessonData.enabled)
                        {
                            // Initializers assign in listed order with ParentPackage last, so the
                            // setter events fired here never reach the package.
                            Lesson lesson = new Lesson()
                            {
                                Id = lessonsId,
                                Name = topic.name,
                                Icon = "l" + lessonsId,
                                IsFree = topic.isFree,
                                Order = j,
                                IsImplemented = localLessonData.enabled,
                                ParentPackage = parentPackage
                            };

                            lessonList.Add(lesson);
                        }
                    }
                }
            }
            return lessonList;
        }
    }
}
