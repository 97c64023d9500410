using System;
using Dramevio.GameEntity.Properties;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// The highlight property of a scene object, by the object's id and the property's key.
    /// </summary>
    [Serializable]
    public class HighlightVar : ObjectPropertyVar
    {
        public HighlightVar()
        {
            PropertyType = typeof(HighlightProperty);
        }

        [JsonIgnore]
        public HighlightProperty HighlightProperty
        {
            get { return Property as HighlightProperty; }
        }
    }
}
