using System;
using Dramevio.GameEntity.Properties;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// The text property of a scene object, by the object's id and the property's key.
    /// </summary>
    [Serializable]
    public class TextVar : ObjectPropertyVar
    {
        public TextVar()
        {
            PropertyType = typeof(TextProperty);
        }

        [JsonIgnore]
        public TextProperty TextProperty
        {
            get { return Property as TextProperty; }
        }
    }
}
