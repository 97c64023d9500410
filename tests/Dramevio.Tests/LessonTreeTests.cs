/*
 * Checks how LessonsStructureService builds a category tree from category, package, ownership and
 * progress responses. Lesson availability comes from the global LessonsSettings, which is set
 * first. The fixtures feed one category with four packages. The assertions cover which packages
 * and lessons survive, which packages count as owned, how stored progress becomes score, stars and
 * points, and which lock reason each locked lesson carries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Utils;
using Dramevio.Hospitality.DataManagment.Receivers;
using Dramevio.LessonsStructure;
using Xunit;

namespace Dramevio.Tests
{
    public class LessonTreeTests : World
    {
        [Fact]
        public void TreeHoldsPredefinedPackagesWithOwnershipUntilExpiryProgressAndOrderLocks()
        {
            // Lesson 3 is disabled here, so it must drop out of topic t2 of package 101 even
            // though that topic lists it.
            App.Instance.LessonsSettings = Json.DeserializeFromString<LessonsSettings>(
                "{lessons:{'1':{enabled:true},'2':{enabled:true},'3':{enabled:false},'4':{enabled:true},'5':{enabled:true},'6':{enabled:true}}}");
            // The category is filed under feature 10 for locale en_US and lists its four packages
            // in this order, which the result must keep.
            var categories = Json.DeserializeFromString<CategoriesResponse>(
                "{categoriesByFeatures:{en_US:{categoryIds:{'10':['c1']},categories:{c1:{name:'Rooms',packages:['101','102','201','900']}}}}}");
            // Package 900 has no topics and so no lessons, and the expected package list leaves it
            // out; only 101, 102 and 201 remain.
            var packages = Json.DeserializeFromString<PackagesResponse>("{packagesByFeatures:{'10':{" +
                "'101':{name:'Beds',topicIds:['t1','t2','t3'],topics:{t1:{isFree:true,lessons:['1']},t2:{lessons:['2','3']},t3:{lessons:['5']}}}," +
                "'102':{name:'Baths',topicIds:['t4'],topics:{t4:{lessons:['4']}}}," +
                "'201':{name:'Halls',topicIds:['t5'],topics:{t5:{lessons:['6']}}}," +
                "'900':{name:'Other',topicIds:[],topics:{}}}}}");
            // Ownership goes by expiry: 101 expires tomorrow and counts as owned, 102 expired
            // yesterday and does not, and 201 carries default ownership data and does not either.
            var owned = new Dictionary<string, OwnedPackagesResponse.PackageOwnershipData>
            {
                { "101", new OwnedPackagesResponse.PackageOwnershipData { expires = DateTime.Now.AddDays(1).ToBinary() } },
                { "102", new OwnedPackagesResponse.PackageOwnershipData { expires = DateTime.Now.AddDays(-1).ToBinary() } },
                { "201", new OwnedPackagesResponse.PackageOwnershipData() }
            };
            // Only package 101 has progress: lesson 1 has a best score of 90, and orderByLesson 1
            // is the position the order lock is measured from.
            var progress = Json.DeserializeFromString<Dictionary<string, LearningProgressResponse.PackageProgress>>(
                "{'101':{orderByLesson:1,points:7,lessonsNorm:{'1':{maxScore:90,numPassed:6}}}}");

            // Assert.Single also fails the test unless exactly one category comes back.
            var rooms = Assert.Single(new LessonsStructureService().LoadLessonsStructure(categories, packages, owned, progress));

            Assert.Equal(new[] { "101", "102", "201" }, rooms.Packages.Select(p => p.Id));
            Assert.Equal(new[] { true, false, false }, rooms.Packages.Select(p => p.Owned));
            var beds = rooms.Packages[0];
            // Lesson 3 is missing between 2 and 5 because LessonsSettings disabled it; lesson 4
            // belongs to package 102.
            Assert.Equal(new[] { "1", "2", "5" }, beds.Lessons.Select(l => l.Id));
            Assert.Equal(90, beds.Lessons[0].Score);
            Assert.Equal(4, beds.Lessons[0].StarsCount);
            // Package 101 is the only one with progress, so the category's expected points equal
            // its 7.
            Assert.Equal(7, rooms.Points);
            // With orderByLesson 1, the second lesson in order is expected to be open.
            Assert.True(beds.Lessons[1].Enabled);
            // The third lesson lies past the order position and is locked as not achieved, while
            // the lesson of the expired package 102 is locked as not owned instead.
            Assert.Equal(CommonLocalization.LessonNotAchieved, beds.Lessons[2].LessonLockReason);
            Assert.Equal(CommonLocalization.LessonNotOwned, rooms.Packages[1].Lessons[0].LessonLockReason);
        }
    }
}
