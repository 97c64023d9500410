using System;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A loaded prefab, by its resource key: its GameObjectBehaviour, and copies of it placed in the
    /// scene.
    /// </summary>
    [Serializable]
    public class GameObjectDatabaseVar : ResourceVar
    {
        /// <summary>
        /// The prefab's behaviour; null while the prefab is not loaded or has none.
        /// </summary>
        [JsonIgnore]
        public GameObjectBehaviour GOBehaviour
        {
            get { return GetValue<GameObjectBehaviour>(); }
        }

        /// <summary>
        /// A copy of the prefab where the prefab stands; null while the prefab is not loaded.
        /// </summary>
        public GameObjectBehaviour Instantiate()
        {
            var prefab = GOBehaviour;
            return prefab ? UnityEngine.Object.Instantiate(prefab) : null;
        }

        /// <summary>
        /// A copy of the prefab at the point's position and rotation; null while the prefab is not
        /// loaded or the point cannot be found.
        /// </summary>
        public GameObjectBehaviour Instantiate(GameObjectPointVar pointVar)
        {
            var prefab = GOBehaviour;
            var point = pointVar.PointBehaviour;
            if (!prefab || point == null || !point.pointTransform)
            {
                return null;
            }

            return UnityEngine.Object.Instantiate(prefab, point.pointTransform.position, point.pointTransform.rotation);
        }
    }
}
