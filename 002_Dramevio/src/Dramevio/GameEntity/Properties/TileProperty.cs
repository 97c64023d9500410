using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// A piece of a path; the next tile is placed at tileEnd.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Tile")]
    public class TileProperty : ObjectProperty
    {
        public Transform tileEnd;
    }
}
