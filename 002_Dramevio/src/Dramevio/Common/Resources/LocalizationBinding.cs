/*
 * Binds a localized string to a component property: the string for resourceKey is fetched from
 * LocalizationManager and written by reflection into the named property. Bindings are registered
 * with ResourceManager in Start, and also when they are created through CreateBinding.
 */
using UnityEngine;
using Dramevio.Core;
using Dramevio.Core.Collections;
using Dramevio.Common.Localization;
using Dramevio.Core.Logging;
using System.Reflection;

namespace Dramevio.Common.Resources {
    public class LocalizationBinding : DataBindingBehaviour
    {
        public string resourceKey;

        public string resource
        {
            get { return resourceKey; }
            // Setting the key rebinds at once.
            set
            {
                resourceKey = value;
                UpdateBinding();
            }
        }

        protected override void Start()
        {
            ResourceManager.Instance.RegisterBinding(this);
            UpdateBinding();
            // With the OnStart update type, the base Start updates the binding a second time.
            base.Start();
        }

        public bool UpdateBinding(object newValue)
        {
            // The property is looked up by name on the runtime type. A missing property is only
            // logged, and the result is true in every case.
            if (targetComp != null && !string.IsNullOrEmpty(targetProp))
            {
				PropertyInfo property = targetComp.GetType().GetProperty(targetProp);
				
				if(property != null)
				{
					property.SetValue(targetComp, newValue, null);
				}
				else
				{
            		Debug.Log("source == null--->>>" + name);
				}
            }
            return true;
        }

        public override bool UpdateBinding()
        {
            var value = LocalizationManager.GetString(resourceKey);
            UpdateBinding(value);
            return true;
        }

        public static LocalizationBinding CreateBinding(Component target, string property, string resource)
        {
            var binding = target.gameObject.AddComponent<LocalizationBinding>();
            binding.resourceKey = resource;
            binding.targetComp = target;
            binding.targetProp = property;

            ResourceManager.Instance.RegisterBinding(binding);

            return binding;
        }
    }

}
