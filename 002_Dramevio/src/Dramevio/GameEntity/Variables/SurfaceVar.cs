using System;
using Dramevio.GameEntity.Properties;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// The surface property of a scene object, by the object's id and the property's key.
    /// </summary>
    [Serializable]
    public class SurfaceVar : ObjectPropertyVar
    {
        public SurfaceVar()
        {
            PropertyType = typeof(SurfaceProperty);
        }

        [JsonIgnore]
        public SurfaceProperty SurfaceProperty
        {
            get { return Property as SurfaceProperty; }
        }
    }
}
