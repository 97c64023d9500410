// Stand-in for Unity's Bounds: an axis-aligned box in world space, as renderers and colliders report it.
namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        public Vector3 min { get { return _center - _extents; } }
        public Vector3 max { get { return _center + _extents; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public void Encapsulate(Vector3 point)
        {
            SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        /// <summary>The world box around a local box (center, size) placed by a transform: all eight corners.</summary>
        internal static Bounds Around(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            var half = localSize * 0.5f;
            var result = new Bounds(t.TransformPoint(localCenter - half), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                result.Encapsulate(t.TransformPoint(localCenter + corner));
            }
            return result;
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", _center, _extents);
        }
    }
}
