using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// How far (0 to 1) the object is into one of its states, e.g. how open a curtain is; setting it
    /// passes the progress to the object's state controllers.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Substate")]
    public class SubstateProperty : ObjectProperty
    {
        public string state;

        [SerializeField]
        private float _relativeValue;

        public float RelativeValue
        {
            get { return _relativeValue; }
            set
            {
                _relativeValue = Mathf.Clamp01(value);
                goBehaviour.SetState(state, _relativeValue);
            }
        }
    }
}
