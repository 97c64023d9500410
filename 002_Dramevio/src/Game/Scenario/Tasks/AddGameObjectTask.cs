using System.Collections.Generic;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Variables;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Scenario.Tasks
{
    /// <summary>
    /// Places a copy of a loaded prefab in the scene at a position and rotation, scaled by
    /// scaleFactor, and registers it in the ResourceManager under objectId, the id scene variables
    /// find it by.
    /// </summary>
    public class AddGameObjectTask : ITask
    {
        public GameObjectDatabaseVar dbGameObjectVar = new GameObjectDatabaseVar();
        public string objectId;
        public float scaleFactor = 1f;
        public Vector3 position;
        public Vector3 eulerAngles;

        [JsonIgnore]
        public IEnumerable<ITask> Children
        {
            get { return null; }
        }

        public void Init(ITask parent)
        {
        }

        public void Execute()
        {
            var instance = dbGameObjectVar.Instantiate();
            if (!instance)
            {
                Debug.LogError("Can't add " + objectId + ": prefab " + dbGameObjectVar.resourceKey + " is not loaded");
                return;
            }

            instance.transform.position = position;
            instance.transform.eulerAngles = eulerAngles;
            Register(instance, objectId, scaleFactor);
        }

        /// <summary>
        /// Names the new object by its id, scales it and registers it under that id.
        /// </summary>
        public static void Register(GameObjectBehaviour instance, string objectId, float scaleFactor)
        {
            instance.name = objectId;
            instance.transform.localScale *= scaleFactor;
            ResourceManager.Instance.RegisterResource(Resource.CreateResource(objectId, instance.gameObject));
        }
    }
}
