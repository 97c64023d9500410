using System;
using Dramevio.GameEntity.Properties;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// The wipeable property of a scene object, by the object's id and the property's key.
    /// </summary>
    [Serializable]
    public class WipeableVar : ObjectPropertyVar
    {
        public WipeableVar()
        {
            PropertyType = typeof(WipeProperty);
        }

        [JsonIgnore]
        public WipeProperty WipeProperty
        {
            get { return Property as WipeProperty; }
        }
    }
}
