/*
 * Component base that links itself to its owning GameObjectBehaviour during Awake, then runs a
 * hook for subclasses.
 */
using UnityEngine;

namespace Dramevio.GameEntity.Core
{
	public class ObjectProperty : MonoBehaviour
	{
        public GameObjectBehaviour goBehaviour;
        public string propertyKey;

        private void Awake()
        {
            // An owner assigned in the inspector is kept. Otherwise the nearest owner on this
            // object or a parent is used, before OnAwake runs.
            if (!goBehaviour)
            {
                goBehaviour = GetComponentInParent<GameObjectBehaviour>();
            }

            OnAwake();
        }

        protected virtual void OnAwake()
        {

        }
	}

}
