using System;
using UnityEngine;

namespace Dramevio.Hospitality.Lessons.Model
{
    /// <summary>
    /// One object of a lesson's scene: the prefab to place, the id it is known by at runtime, and where
    /// it goes: at a position and rotation, or at a named point of another object.
    /// </summary>
    [Serializable]
    public class GameObjectSpawnModel
    {
        public enum SpawnType
        {
            RootLevelObject,
            PointAlignedChild,
            PointAligned
        }

        public SpawnType spawnType;
        public string prefabId;
        public string runtimeId;
        public string pointId;
        public float scaleFactor = 1f;
        public Vector3 position;
        public Vector3 eulerAngles;
    }
}
