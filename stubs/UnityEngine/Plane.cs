// Stand-in for Unity's Plane: an infinite plane given by a normal and a distance from the origin.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Vector3 normal { get { return _normal; } }
        public float distance { get { return _distance; } }

        /// <summary>
        /// Where the ray meets the plane. Like Unity: false with enter 0 when parallel, false with a negative
        /// enter when the plane lies behind the ray's origin.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _normal);
            float toPlane = -Vector3.Dot(ray.origin, _normal) - _distance;
            if (Mathf.Abs(along) < 1e-7f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
