using System;
using Dramevio.Common.Localization;
using Dramevio.GameEntity.Core;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A string of the current language, by its key. The strings come with the lesson's dictionaries,
    /// so it needs no resource.
    /// </summary>
    [Serializable]
    public class LocalizedStringVar : DataVar
    {
        public string resourceKey;

        /// <summary>
        /// The key itself when the current dictionaries do not have it.
        /// </summary>
        [JsonIgnore]
        public string Value
        {
            get { return GetValue(resourceKey); }
        }

        public static string GetValue(string key)
        {
            return LocalizationManager.GetString(key);
        }

        public override string GetResourceDependency()
        {
            return null;
        }

        public override string GetSerialized()
        {
            return resourceKey;
        }

        public override void SetSerialized(string serialized)
        {
            resourceKey = serialized;
        }
    }
}
