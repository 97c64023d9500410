/*
 * Runs lessons built from LessonContainer scripts around Probe minigames, whose finish and score
 * the tests set directly. It covers Sequence, Parallel, Random and Branch groups, scoring, focus
 * and aborting. It also checks the scenario variables that resolve objects, points, properties and
 * resources, and LessonManager's per-user reports and progress merge. Lesson waits one frame after
 * adding the component before it applies the script and records OnScenarioFinished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Localization;
using Dramevio.Common.Requests.Remote;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using Dramevio.Common.Utils;
using Dramevio.Core;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using Dramevio.Hospitality.Lessons.Model;
using Game.Scenario.Tasks;
using UnityEngine;
using Xunit;

namespace Dramevio.Tests
{
    public class LessonTests : World
    {
        /// <summary>
        /// Counts its starts, and Finish sets Score before Stop. Its output, constrained to
        /// GameObjectSceneVar, is what the branch test writes the choice into.
        /// </summary>
        private class Probe : Minigame
        {
            public int started;
            public VariableOutput result = new VariableOutput { constraint = typeof(GameObjectSceneVar) };
            protected override void OnMinigameStart() { started++; }
            public override void OnDebugFinishRight() { Finish(maxScore); }
            public override void OnDebugFinishWrong() { Finish(0); }
            public void Finish(int score) { Score = score; Stop(); }
        }

        /// <summary>
        /// Builds a group of the given type from the tasks in order.
        /// </summary>
        private static Group Tasks(Group.Type type, params ITask[] tasks)
        {
            return new Group { type = type, tasks = tasks.ToList() };
        }

        /// <summary>A lesson as the game scene makes it: a component that has started, then set from its script.</summary>
        private static LessonBehaviour Lesson(LessonContainer script, List<string> finished)
        {
            var lesson = new GameObject("lesson").AddComponent<LessonBehaviour>();
            Frames(1);
            lesson.SetSerialized(script);
            lesson.OnScenarioFinished += (s, e) => finished.Add("finished");
            return lesson;
        }

        [Fact]
        public void ScenarioRunsMinigamesOneInFocusAddsTheirScoresAndEnds()
        {
            var a = new Probe { maxScore = 10 };
            var b = new Probe { maxScore = 20 };
            var c = new Probe { maxScore = 10 };
            var d = new Probe { maxScore = 30 };
            var finished = new List<string>();
            var lesson = Lesson(new LessonContainer
            {
                scenario = Tasks(Group.Type.Sequence, Tasks(Group.Type.Parallel, a, b), Tasks(Group.Type.Random, c, d))
            }, finished);
            // 60 counts 10 + 20 for the parallel pair and 30 for the random pair, whose members
            // are worth 10 and 30. Only one of the random pair ever runs.
            Assert.Equal(60, lesson.MaxScore);

            lesson.StartScenario();
            // In the parallel group b holds the focus while a sleeps. a only runs once b has
            // finished.
            Assert.Same(b, lesson.Focus);
            Assert.Equal(MinigameState.Sleeping, a.State);
            b.Finish(15);
            Assert.Equal(MinigameState.Running, a.State);
            Assert.Equal(15, lesson.CurrentScore);
            a.Finish(10);
            // The frames let the sequence move on to the random group. Exactly one of c and d
            // runs, and finishing it with 5 makes 15 + 10 + 5 = 30.
            Frames(2);
            var picked = Assert.Single(new[] { c, d }, m => m.IsRunning);
            picked.Finish(5);
            Frames(3);

            Assert.Equal(30, lesson.CurrentScore);
            Assert.Equal(new[] { "finished" }, finished);
            Assert.Equal(1, c.started + d.started);
        }

        [Fact]
        public void BranchRunsTheCaseAnOutputWroteAndAnAbortStopsItWithoutFinishing()
        {
            // The chooser writes its result into the scenario variable "pick".
            var chooser = new Probe { result = { variable = "pick", constraint = typeof(GameObjectSceneVar) } };
            var x = new Probe();
            var y = new Probe();
            var branch = Tasks(Group.Type.Branch, x, y);
            branch.variable = "pick";
            // The cases pair with the branch's tasks in order: "x" runs x and "y" runs y.
            branch.cases = new List<string> { "x", "y" };
            var finished = new List<string>();
            var lesson = Lesson(new LessonContainer { scenario = Tasks(Group.Type.Sequence, chooser, branch) }, finished);

            lesson.StartScenario();
            // An ObjectID of "y" selects the second case, so only y starts.
            chooser.result.Set(new GameObjectSceneVar { ObjectID = "y" });
            chooser.Finish(0);
            Frames(2);
            Assert.Equal(new[] { 0, 1 }, new[] { x.started, y.started });

            // Aborting stops the running case without raising OnScenarioFinished.
            lesson.AbortScenario();
            Frames(3);
            Assert.False(y.IsRunning);
            Assert.Empty(finished);
        }

        [Fact]
        public void EachVariableResolvesWhatItNames()
        {
            var texture = new Texture2D(4, 4);
            var clip = AudioClip.Create("hello", 100, 1, 100, false);
            var prefab = new GameObject("table");
            // The prefab is built inactive, and activated only after its zone "top" with point
            // "center" (1 up) and its properties keyed "top" are all in place.
            prefab.SetActive(false);
            var center = new GameObject("center").transform;
            center.SetParent(prefab.transform);
            center.localPosition = new Vector3(0, 1, 0);
            var behaviour = prefab.AddComponent<GameObjectBehaviour>();
            var place = prefab.AddComponent<PlaceProperty>();
            place.zones.Add(new PlaceProperty.NavZone { zoneKey = "top", points = { new PlaceProperty.NavPoint { pointKey = "center", pointTransform = center } } });
            var highlight = prefab.AddComponent<HighlightProperty>();
            // An empty renderer list is set through reflection, so the highlight wakes with no
            // renderers to tint.
            typeof(HighlightProperty).GetField("_renderers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(highlight, new List<Renderer>());
            behaviour.properties = new List<ObjectProperty> { place, prefab.AddComponent<SurfaceProperty>(), prefab.AddComponent<TextProperty>(), prefab.AddComponent<WipeProperty>(), highlight };
            foreach (var property in behaviour.properties) property.propertyKey = "top";
            prefab.SetActive(true);
            var resources = ResourceManager.Instance;
            foreach (var resource in new[] { Resource.CreateResource("tex", texture), Resource.CreateResource("clip", clip), Resource.CreateResource("quiz", "{}"), Resource.CreateResource("table", prefab) })
                resources.RegisterResource(resource);
            LocalizationManager.Instance.UpdateDictionary("en_US", "lesson", new Dictionary<string, string> { { "hello", "Hello" } }, true);
            LocalizationManager.Instance.UpdateCurrentSet("en_US", new List<string>());

            // Places a copy of the "table" prefab as table-1 at (5, 0, 0).
            new AddGameObjectTask { dbGameObjectVar = { resourceKey = "table" }, objectId = "table-1", position = new Vector3(5, 0, 0) }.Execute();
            var point = new GameObjectPointVar();
            // A point path reads object id / zone key / point key.
            point.SetSerialized("table-1/top/center");
            // table-2 is added as a child of the point's transform inside table-1.
            new AddGameObjectToObjectTask { dbGameObjectVar = { resourceKey = "table" }, objectId = "table-2", objectPointVar = point, addAsChild = true }.Execute();
            ObjectPropertyVar[] propertyVars = { new SurfaceVar(), new TextVar(), new WipeableVar(), new HighlightVar(), new ObjectPropertyVar { PropertyType = typeof(DragProperty) } };
            foreach (var propertyVar in propertyVars) propertyVar.SetSerialized("table-1/top");

            var table = new GameObjectSceneVar { ObjectID = "table-1" }.GOBehaviour;
            Assert.NotSame(behaviour, table);
            Assert.Equal(new Vector3(5, 0, 0), table.transform.position);
            Assert.Equal(new Vector3(5, 1, 0), point.PointBehaviour.pointTransform.position);
            Assert.Same(point.PointBehaviour.pointTransform, new GameObjectSceneVar { ObjectID = "table-2" }.GOBehaviour.transform.parent);
            // The property vars give table-1's copies of Surface, Text, Wipe and Highlight, which
            // are the properties after the first. The DragProperty var gives null because the
            // table has none.
            Assert.Equal(table.properties.Skip(1).Concat(new ObjectProperty[] { null }), propertyVars.Select(v => v.Property));
            Assert.Same(table.properties[1], ((SurfaceVar)propertyVars[0]).SurfaceProperty);
            // A database var resolves to the registered prefab itself, not to a placed copy.
            Assert.Same(behaviour, new GameObjectDatabaseVar { resourceKey = "table" }.GOBehaviour);
            Assert.Same(texture, new Texture2DResourceVar("tex").Texture);
            Assert.Same(clip, new AudioResourceVar { resourceKey = "clip" }.Value);
            Assert.Equal("{}", new ResourceVar("quiz").Resource.DataAsString);
            Assert.Equal("Hello", new LocalizedStringVar { resourceKey = "hello" }.Value);
        }

        [Fact]
        public void ReportsAreKeptPerUserAndTwoOfOnePackageMakeItsTemporaryProgress()
        {
            AppSettings.Instance.AuthSettings.UserID = "u1";
            LessonManager.ClearReports("u1");
            LessonManager.RegisterReport(new LessonResultRequest.LessonReportData { packageid = "101", lessonid = "1", score = 50, points = 5 });
            LessonManager.RegisterReport(new LessonResultRequest.LessonReportData { packageid = "101", lessonid = "1", score = 80, points = 8 });
            // Reports are stored in PlayerPrefs under the user id, and the stored text contains a
            // "dblessonid" field.
            Assert.Contains("\"dblessonid\"", PlayerPrefs.GetString("u1"));

            var temporary = LessonManager.GenerateTemporaryProgress();
            // The two reports of package 101 add their points (5 + 8 = 13) and keep the higher
            // score, 80, as the lesson's maxScore.
            Assert.Equal(13, temporary.learningProgress["101"].points);
            Assert.Equal(80, temporary.learningProgress["101"].lessonsNorm["1"].maxScore);

            var saved = new LearningProgressResponse { learningProgress = new Dictionary<string, LearningProgressResponse.PackageProgress>() };
            saved.learningProgress["201"] = new LearningProgressResponse.PackageProgress { points = 3 };
            // The merge keeps package 201 from the saved progress and adds package 101 from the
            // temporary one.
            LessonManager.UpdateProgress(saved, temporary);
            Assert.Equal(new[] { "101", "201" }, saved.learningProgress.Keys.OrderBy(k => k));
            Assert.Equal(80, saved.learningProgress["101"].lessonsNorm["1"].maxScore);
        }
    }
}
