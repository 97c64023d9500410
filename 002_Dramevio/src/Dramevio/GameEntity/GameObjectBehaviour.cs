/*
 * Marks a GameObject as a keyed game entity with a category, a list of named states and a registry
 * of ObjectProperty components. SetState records the state and, if it is listed in objectStates,
 * forwards it to every controller in StateControllers. UpdateStateControllers fills that array
 * from this object's components. OnEnable reapplies the current state instantly, Start reassigns
 * each material's shader by name, and child entities are found by objectKey.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity
{
	[AddComponentMenu("Game Object Behaviour/GameObjectBehaviour")]
	public class GameObjectBehaviour : MonoBehaviour
	{
        public GameObjectStateController[] StateControllers;
        
        public GameObject objectAsset;
		
        public string objectCategory;
		public string objectKey;
        public string[] objectStates;

        public List<ObjectProperty> properties;

        public string State { get; private set; }

        public GameObjectBehaviour[] Children
        {
            // GetComponentsInChildren also returns this object's own component, hence the filter.
            // The result covers all descendants, not just direct children, and a new array is
            // built on each access.
            get { return GetComponentsInChildren<GameObjectBehaviour>().Where(children => children != this).ToArray(); }
        }

        private void OnEnable()
        {
            // Before any SetState call, State is null, so controllers are called only if
            // objectStates contains null.
            SetState(State, true);
        }

		private void Start ()
		{
            // The true argument includes renderers on inactive objects.
            var renders = gameObject.GetComponentsInChildren<Renderer>(true);
            if (renders == null)
            {
                UnityEngine.Debug.LogWarning("None renders attached to " + this.name + " object");
                return;
            }
            
			foreach (var render in renders)
			{
				// sharedMaterials is used, so a shader change reaches every renderer that shares
				// the material.
				var materials = render.sharedMaterials;

                if (materials == null)
                {
                    UnityEngine.Debug.LogWarning("None materials attached to " + render.name);
                    continue;
                }
				
				foreach (var material in materials)
				{
					if (material == null)
					{
						UnityEngine.Debug.Log("material = NULL in "+name+" GameObject");
						continue;
					}
                    
					var shaderName = material.shader.name;
					// The material gets the shader that Shader.Find returns for the same name. A
					// material whose shader name is not found keeps its current shader and a
					// warning is logged.
					var newShader = UnityEngine.Shader.Find(shaderName);
					
					if (null != newShader)
					{
						material.shader = newShader;
						continue;
					}

                    UnityEngine.Debug.LogWarning("Missing shader " + shaderName + "for " + material.name + " material");
				}
			}
		}

        [ContextMenu("Update Behaviour")]
        public void UpdateBehaviour()
        {
            if (!objectAsset)
            {
                objectAsset = gameObject;
            }
        }

        [ContextMenu("Update State Controllers")]
        public void UpdateStateControllers()
        {
            StateControllers = GetComponents<GameObjectStateController>();
        }

        public void SetState(string state, bool instant = false)
        {
            // State is stored even when it is not listed, but it is forwarded only when
            // objectStates contains it. StateControllers must have been filled, for example by
            // UpdateStateControllers.
            State = state;
            if (objectStates.Contains(state))
            {
                foreach (var controller in StateControllers)
                {
                    controller.SetState(state, instant);
                }
            }
        }

        /// <summary>
        /// Same rule as the overload above, but passes a progress value to each controller instead
        /// of the instant flag.
        /// </summary>
        public void SetState(string state, float progress)
        {
            State = state;
            if (objectStates.Contains(state))
            {
                foreach (var controller in StateControllers)
                {
                    controller.SetState(state, progress);
                }
            }
        }

        public GameObjectBehaviour GetChild(string childKey)
        {
            // Returns the first match in GetComponentsInChildren order, or null when no child has
            // that key.
            return Children.FirstOrDefault(child => child.objectKey == childKey);
        }

        public void RegisterProperty(ObjectProperty property)
        {
            // There is no duplicate check, so registering a property twice makes it appear twice
            // in GetProperties results.
            properties.Add(property);
        }

        public T[] GetProperties<T>() where T : ObjectProperty
        {
            // The Cast cannot fail, because GetProperties keeps only instances of T.
            return GetProperties(typeof(T)).Cast<T>().ToArray();
        }

        public ObjectProperty[] GetProperties(System.Type baseType)
        {
            // IsInstanceOfType also matches subclasses, so asking for a base type returns every
            // derived property.
            var comps = properties.Where(baseType.IsInstanceOfType).ToArray();
            return comps;
        }

        public T GetProperty<T>() where T : ObjectProperty
        {
            return GetProperties<T>().FirstOrDefault();
        }
    }
}
