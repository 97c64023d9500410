// Stand-in for Unity's Mesh: vertex, normal and triangle arrays (handed out as copies, as in Unity) and
// the box around the vertices.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private int[] _triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }

        public Bounds bounds
        {
            get
            {
                if (_vertices.Length == 0) return new Bounds();
                var b = new Bounds(_vertices[0], Vector3.zero);
                foreach (var v in _vertices) b.Encapsulate(v);
                return b;
            }
        }
    }
}
