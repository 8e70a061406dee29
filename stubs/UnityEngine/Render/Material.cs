// Stand-in for Unity's UnityEngine.Material (engine not available here): a shader reference and a
// property table (floats, colours, textures). Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;

        // The renderer whose own instance this is (see Renderer.material).
        internal Renderer m_Owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Props.Clear();
            foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords.Clear();
            foreach (string k in mat.m_Keywords) m_Keywords.Add(k);
            m_RenderQueue = mat.m_RenderQueue;
        }

        private T Get<T>(string name) => m_Props.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get<float>(name);

        public int GetInt(string name) => (int)Get<float>(name);

        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => m_Props.TryGetValue(name, out object v) ? (v is Color c ? c : v is Vector4 w ? (Color)w : default) : default;

        public void SetTexture(string name, Texture value) => m_Props[name] = value;
    }
}
