using UnityEngine;

namespace Dramevio.GameEntity
{
    /// <summary>
    /// Applies a GameObjectBehaviour's states to its object in one way (animation, materials,
    /// transforms...): at once or eased, or at a progress between 0 and 1 of the state.
    /// </summary>
    public abstract class GameObjectStateController : MonoBehaviour
    {
        public abstract void SetState(string state, bool instant);

        public abstract void SetState(string state, float progress);
    }
}
