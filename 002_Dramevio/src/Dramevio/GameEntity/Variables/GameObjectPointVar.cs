using System;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A named point of a scene object: the point pointKey of the zone zoneKey of the object's
    /// PlaceProperty. Its string form is "objectId/zoneKey/pointKey".
    /// </summary>
    [Serializable]
    public class GameObjectPointVar : DataVar
    {
        private const char _SEPARATOR = '/';

        public GameObjectSceneVar sceneObjectVar = new GameObjectSceneVar();
        public string zoneKey;
        public string pointKey;

        /// <summary>
        /// Null if the object, its place property, the zone or the point is missing.
        /// </summary>
        [JsonIgnore]
        public PlaceProperty.NavPoint PointBehaviour
        {
            get
            {
                var behaviour = sceneObjectVar.GOBehaviour;
                var place = behaviour ? behaviour.GetProperty<PlaceProperty>() : null;
                var zone = place ? place.GetNavZone(zoneKey) : null;
                return zone != null ? zone.GetNavPoint(pointKey) : null;
            }
        }

        public override string GetResourceDependency()
        {
            return null;
        }

        public override string GetSerialized()
        {
            return string.Join(_SEPARATOR.ToString(), sceneObjectVar.ObjectID, zoneKey, pointKey);
        }

        public override void SetSerialized(string serialized)
        {
            var parts = (serialized ?? string.Empty).Split(_SEPARATOR);
            sceneObjectVar.SetSerialized(parts[0]);
            zoneKey = parts.Length > 1 ? parts[1] : null;
            pointKey = parts.Length > 2 ? parts[2] : null;
        }
    }
}
