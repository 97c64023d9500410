using System;
using System.Linq;
using Dramevio.GameEntity.Core;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A property of a scene object: the first of the object's properties with the key propertyKey
    /// that is a PropertyType. PropertyType is fixed by the code that declares the variable. Its
    /// string form is "objectId/propertyKey".
    /// </summary>
    [Serializable]
    public class ObjectPropertyVar : DataVar
    {
        private const char _SEPARATOR = '/';

        public GameObjectSceneVar sceneObjectVar = new GameObjectSceneVar();
        public string propertyKey;

        [JsonIgnore]
        public Type PropertyType = typeof(ObjectProperty);

        /// <summary>
        /// Null if the object or such a property is missing.
        /// </summary>
        [JsonIgnore]
        public ObjectProperty Property
        {
            get
            {
                var behaviour = sceneObjectVar.GOBehaviour;
                if (!behaviour || behaviour.properties == null)
                {
                    return null;
                }

                return behaviour.properties.FirstOrDefault(property => property && property.propertyKey == propertyKey && PropertyType.IsInstanceOfType(property));
            }
        }

        public override string GetResourceDependency()
        {
            return null;
        }

        public override string GetSerialized()
        {
            return sceneObjectVar.ObjectID + _SEPARATOR + propertyKey;
        }

        public override void SetSerialized(string serialized)
        {
            var parts = (serialized ?? string.Empty).Split(_SEPARATOR);
            sceneObjectVar.SetSerialized(parts[0]);
            propertyKey = parts.Length > 1 ? parts[1] : null;
        }
    }
}
