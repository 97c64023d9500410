// Stand-in for Unity's Material and Shader: a material holds its shader and the named values set on it
// (color is the "_Color" value, as in Unity); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private const string ColorProperty = "_Color";
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source._colors) _colors[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor(ColorProperty); }
            set { SetColor(ColorProperty, value); }
        }

        public void SetColor(string propertyName, Color value)
        {
            _colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return _colors.TryGetValue(propertyName, out value) ? value : Color.white;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Loaded = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>The shader of that name; the same object for the same name. There is no shader list to miss.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!Loaded.TryGetValue(name, out shader) || !shader) Loaded[name] = shader = new Shader(name);
            return shader;
        }
    }
}
