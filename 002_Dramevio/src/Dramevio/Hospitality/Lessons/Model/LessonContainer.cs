using System;
using System.Collections.Generic;
using Dramevio.Common.Tasks;

namespace Dramevio.Hospitality.Lessons.Model
{
    /// <summary>
    /// A lesson script as stored in its text resource: the settings, inventory, resources, scene
    /// objects, variables and scenario tree a LessonBehaviour is set from.
    /// </summary>
    [Serializable]
    public class LessonContainer
    {
        public int lessonId;
        public string videoId;
        public GradeCutouts gradeCutouts = new GradeCutouts();
        public MinigameMode minigameMode;
        public InventoryModel lessonInventory = new InventoryModel();
        public ResourcesDependencyModel resources = new ResourcesDependencyModel();
        public List<GameObjectSpawnModel> sceneStructure = new List<GameObjectSpawnModel>();
        public ITask scenario;
        public Variables variables = new Variables();

        public LessonContainer()
        {
        }

        public LessonContainer(LessonBehaviour lesson)
        {
            lessonId = lesson.lessonId;
            videoId = lesson.videoId;
            gradeCutouts = lesson.gradeCutouts;
            minigameMode = lesson.minigameMode;
            lessonInventory = lesson.lessonInventory;
            resources = lesson.resources;
            sceneStructure = lesson.sceneStructure;
            scenario = lesson.scenario;
            variables = lesson.variables;
        }
    }
}
