/*
 * Keeps a registry of Resource objects looked up by key, exposed through the ResourceManager
 * singleton. OnAwake builds the _resourcesByKey index from the serialized _resources list.
 * Registering and unregistering update both collections together, and unregistering disposes the
 * resource. Typed reads go through GetResourceValue, which returns a resource's Data and can
 * instead return a component taken from a GameObject. A separate list of LocalizationBinding
 * objects is refreshed on demand by UpdateAllBindings.
 */
using Dramevio.Common.Utils;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace Dramevio.Common.Resources
{
    public class ResourceManager : UnitySingleton<ResourceManager>
    {
        [SerializeField]
        private List<Resource> _resources = new List<Resource>();
        /// <summary>
        /// Lookups use only this dictionary, while GetResources and UnregisterAll walk only the
        /// list, so the two must hold the same resources.
        /// </summary>
        private Dictionary<string, Resource> _resourcesByKey = new Dictionary<string, Resource>();
        private List<LocalizationBinding> _localizationBindings = new List<LocalizationBinding>();

        private bool IsInitialized { get { return (_resourcesByKey != null); } }

        protected override void OnAwake()
        {
            _resourcesByKey = new Dictionary<string, Resource>();
            foreach (Resource resource in _resources)
            {
                // Dictionary.Add throws on a repeated key, so keys in the serialized list must be
                // unique.
                _resourcesByKey.Add(resource.Key, resource);
            }
        }

        private void Clear()
        {
            _resources.Clear();
            _resourcesByKey.Clear();
        }

        public void RegisterResource(Dramevio.Common.Resources.Resource resource)
        {
            if (string.IsNullOrEmpty(resource.Key))
            {
                Debug.LogWarning("ResourceManager: Resource key can't be null or empty");
                return;
            }
            // There are three cases. A new key is added. A known key with different, non-null Data
            // replaces the old entry, which is disposed first. Anything else, including the same
            // Data or null Data, is only logged.
            if (!_resourcesByKey.ContainsKey(resource.Key))
            {
                _resourcesByKey.Add(resource.Key, resource);
                _resources.Add(resource);
            }
            else if (resource.Data != null && _resourcesByKey[resource.Key].Data != resource.Data)
            {
                UnregisterResource(resource.Key);

                _resourcesByKey.Add(resource.Key, resource);
                _resources.Add(resource);
            }
            else
            {
                Debug.LogWarning("ResourceManager: Resource " + resource.Key + " has already been registered");
            }
        }

        private void UnregisterResource(string key)
        {
            Resource resource = GetResource(key);
            if (resource != null)
            {
                resource.Dispose();
                _resourcesByKey.Remove(key);
                _resources.Remove(resource);
            }
            else
            {
                Debug.LogWarning("ResourceManager: Resource " + key + "can not be unregistered. No such resource loaded");
            }
        }

        public void UnregisterAll()
        {
            if (_resources == null)
            {
                Debug.LogWarning("ResourceManager: UnregisterAll: No resources found");
                return;
            }

            try
            {
                // Iterates over a copy because UnregisterResource removes entries from _resources,
                // and changing a List while enumerating it throws.
                Resource[] resoucesArray = _resources.ToArray();

                for (int i = 0; i < resoucesArray.Length; i++)
                {
                    if(resoucesArray[i] != null)
                    {
                        UnregisterResource(resoucesArray[i].Key);
                    }
                    else
                    {
                        Debug.LogWarning("ResourceManager: UnregisterAll: " + i + " resource not found");
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop and is only logged, so the resources after it stay
                // registered. UnloadUnusedAssets still runs afterwards.
                Debug.Log("ResourceManager: UnregisterAll: Exception " + ex);
            }

            // Asks Unity to unload assets that nothing references any more. The localization
            // bindings are not touched here.
            UnityEngine.Resources.UnloadUnusedAssets();
            Debug.Log("ResourceManager: UnregisterAll: Finished");
        }

        public Resource GetResource(string key)
        {
            if (!string.IsNullOrEmpty(key) && _resourcesByKey.ContainsKey(key))
            {
                return _resourcesByKey[key];
            }
            return null;
        }

        public List<Resource> GetResources<T>() where T : class
        {
            List<Resource> resourcesByType = new List<Resource>();
            foreach (Resource resource in _resources)
            {
                // A resource counts for T when its Data is a T. It also counts when T is a
                // component type and Data is a GameObject that has that component.
                T resourceData = GetResourceValue<T>(resource);
                if (resourceData != null)
                {
                    resourcesByType.Add(resource);
                }
            }
            return resourcesByType;
        }

        private object GetResourceValue(Resource resource)
        {
            if (resource != null)
            {
                return resource.Data;
            }
            return null;
        }

        public object GetResourceValue(Resource resource, Type valueType)
        {
            object value = GetResourceValue(resource);
            // For example, if valueType is Renderer and Data is a GameObject with a MeshRenderer,
            // the MeshRenderer is returned. When valueType is a component type and Data is a
            // GameObject, the GameObject itself is never returned.
            if (typeof(Component).IsAssignableFrom(valueType) && value is GameObject)
            {
                return (value as GameObject).GetComponent(valueType) as Component;
            }
            return value;
        }

        private T GetResourceValue<T>(Resource resource) where T : class
        {
            return GetResourceValue(resource, typeof(T)) as T;
        }

        public object GetResourceValue(string key)
        {
            Resource resource = GetResource(key);
            return GetResourceValue(resource);
        }

        public T GetResourceValue<T>(string key) where T : class
        {
            Resource resource = GetResource(key);
            return GetResourceValue<T>(resource);
        }

        public bool Contains(string key)
        {
            // Unlike GetResource, this has no null check, so a null key makes ContainsKey throw
            // ArgumentNullException.
            return _resourcesByKey.ContainsKey(key);
        }

        public void RegisterBinding(LocalizationBinding rdb)
        {
            // Duplicate registrations are ignored, so each binding is updated once per
            // UpdateAllBindings call.
            if (!_localizationBindings.Contains(rdb))
            {
                _localizationBindings.Add(rdb);
            }
        }

        public void UnregisterAllBindings()
        {
            _localizationBindings.Clear();
        }

        public void UpdateAllBindings()
        {
            foreach (var binging in _localizationBindings)
            {
                // Bindings run in registration order, and their return values are ignored.
                binging.UpdateBinding();
            }
        }
    }
}
