using System;
using Dramevio.Common.Resources;
using Dramevio.GameEntity.Core;
using Newtonsoft.Json;

namespace Dramevio.GameEntity.Variables
{
    /// <summary>
    /// A loaded resource, by its key in the ResourceManager. The key is also the resource it needs.
    /// </summary>
    [Serializable]
    public class ResourceVar : DataVar
    {
        public string resourceKey;

        public ResourceVar()
        {
        }

        public ResourceVar(string resourceKey)
        {
            this.resourceKey = resourceKey;
        }

        /// <summary>
        /// Null while the resource is not loaded.
        /// </summary>
        [JsonIgnore]
        public Resource Resource
        {
            get { return ResourceManager.Instance.GetResource(resourceKey); }
        }

        protected T GetValue<T>() where T : class
        {
            return ResourceManager.Instance.GetResourceValue<T>(resourceKey);
        }

        public override string GetResourceDependency()
        {
            return resourceKey;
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
