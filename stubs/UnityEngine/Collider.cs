// Stand-in for Unity's colliders: shapes the ray casts of Physics hit. A box collider is a box in its
// object's space; a mesh collider is taken as the box around its mesh; the base Collider has no shape.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The ray's first entry into the shape; false if it misses or starts inside, as in Unity.</summary>
        internal virtual bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        /// <summary>Ray against a box given in the local space of this collider's transform (slab test).</summary>
        protected bool IntersectBox(Ray ray, Vector3 center, Vector3 size, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var t = transform;
            var o = t.InverseTransformPoint(ray.origin) - center;
            var d = t.InverseTransformPoint(ray.origin + ray.direction) - t.InverseTransformPoint(ray.origin);
            var half = size * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half[i] || o[i] > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (axis < 0 || near > far || near < 0f) return false;
            var n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            var s = t.lossyScale;
            hit.point = ray.GetPoint(near);
            hit.normal = t.TransformDirection(new Vector3(n.x / s.x, n.y / s.y, n.z / s.z)).normalized;
            hit.distance = near;
            hit.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        public override Bounds bounds { get { return Bounds.Around(transform, m_Center, m_Size); } }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            return IntersectBox(ray, m_Center, m_Size, out hit);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public override Bounds bounds
        {
            get { return m_Mesh == null ? base.bounds : Bounds.Around(transform, m_Mesh.bounds.center, m_Mesh.bounds.size); }
        }

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            if (m_Mesh == null)
            {
                hit = default(RaycastHit);
                return false;
            }
            return IntersectBox(ray, m_Mesh.bounds.center, m_Mesh.bounds.size, out hit);
        }
    }
}
