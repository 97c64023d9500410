/*
 * Base for components that push a value into the property named targetProp on targetComp. Start
 * runs UpdateBinding only for the OnStart update type. The serialization hooks do nothing by
 * default, and GetSerialized returns null.
 */
using UnityEngine;
using Dramevio.Core;
using Dramevio.Core.Collections;

namespace Dramevio.Common.Resources {
	public abstract class DataBindingBehaviour : MonoBehaviour
    {
        [SerializeField] protected Component targetComp;
        [SerializeField] protected string targetProp;
        [SerializeField] protected UpdateType updateType;

        public abstract bool UpdateBinding();

        protected virtual void Start()
        {
            if (updateType == UpdateType.OnStart)
            {
                UpdateBinding();
            }
        }

        public virtual void SetSerialized(object serData)
        {
            
        }

        public virtual object GetSerialized()
        {
            return null;
        }
    }
}
