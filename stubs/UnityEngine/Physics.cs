// Stand-in for Unity's Physics ray casts, RaycastHit and LayerMask: rays are tested against the shapes of
// the enabled colliders on active objects whose layer is in the mask.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Object.FindObjectsOfType<Collider>())
            {
                RaycastHit hit;
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0
                    && collider.Intersect(ray, out hit) && hit.distance <= maxDistance)
                    hits.Add(hit);
            }
            return hits.ToArray();
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        private static readonly List<string> Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null
        };

        /// <summary>
        /// The number of a named layer. Unity reads the project's layer list; that list is not part of the
        /// code, so a name the code asks for gets the next free user layer (8 to 31) and keeps it.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int index = Names.IndexOf(layerName);
            if (index >= 0 || string.IsNullOrEmpty(layerName)) return index;
            if (Names.Count == 32) return -1;
            Names.Add(layerName);
            return Names.Count - 1;
        }
    }
}
