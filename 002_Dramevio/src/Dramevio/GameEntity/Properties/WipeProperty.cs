using System.Collections.Generic;
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// The patches of dirt on an object that can be wiped or sprayed off.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Wipe")]
    public class WipeProperty : ObjectProperty
    {
        public List<DirtyController> dirtyControllers = new List<DirtyController>();
    }
}
