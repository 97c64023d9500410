using System.Collections.Generic;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.Scenario.Tasks
{
    /// <summary>
    /// Places a copy of a loaded prefab at a named point of a scene object, as a child of the point
    /// when addAsChild is set, scales it by scaleFactor and registers it under objectId.
    /// </summary>
    public class AddGameObjectToObjectTask : ITask
    {
        public GameObjectDatabaseVar dbGameObjectVar = new GameObjectDatabaseVar();
        public string objectId;
        public float scaleFactor = 1f;
        public GameObjectPointVar objectPointVar = new GameObjectPointVar();
        public bool addAsChild;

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
            var instance = dbGameObjectVar.Instantiate(objectPointVar);
            if (!instance)
            {
                Debug.LogError("Can't add " + objectId + " at " + objectPointVar.GetSerialized() + ": prefab " + dbGameObjectVar.resourceKey + " or point is missing");
                return;
            }

            if (addAsChild)
            {
                instance.transform.SetParent(objectPointVar.PointBehaviour.pointTransform, true);
            }

            AddGameObjectTask.Register(instance, objectId, scaleFactor);
        }
    }
}
