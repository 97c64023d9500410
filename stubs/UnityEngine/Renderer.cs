// Stand-in for Unity's renderers: they draw nothing and keep what the code sets (enabled, materials) and
// a box in their object's space (localBounds), from which the world bounds follow the transform.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private Bounds m_LocalBounds;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Bounds localBounds { get { return m_LocalBounds; } set { m_LocalBounds = value; } }
        public Bounds bounds { get { return Bounds.Around(transform, m_LocalBounds.center, m_LocalBounds.size); } }

        /// <summary>A copy of the material list, as in Unity; assigning replaces it.</summary>
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>As in Unity, reading it gives this renderer its own copy of the first material.</summary>
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared != null && !shared.name.EndsWith(" (Instance)"))
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    sharedMaterial = shared;
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Transform[] m_Bones = new Transform[0];

        public Transform[] bones { get { return m_Bones; } set { m_Bones = value; } }
    }

    /// <summary>Only its presence on an object is asked for; it emits nothing.</summary>
    public class ParticleSystem : Component
    {
    }
}
