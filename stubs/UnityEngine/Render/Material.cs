// Stand-in for Unity's UnityEngine.Material (engine not available here): a shader reference and a
// property table (floats, colours, vectors, textures, keywords). Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>Same as Get/SetColor("_Color").</summary>
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        /// <summary>Same as Get/SetTexture("_MainTex").</summary>
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>-1 (the default) means "use the shader's queue".</summary>
        public int renderQueue
        {
            get => m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000);
            set => m_RenderQueue = value;
        }

        public string[] shaderKeywords
        {
            get => m_Keywords.ToArray();
            set { m_Keywords.Clear(); if (value != null) foreach (string k in value) m_Keywords.Add(k); }
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Props.Clear();
            foreach (var kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
            m_Keywords.Clear();
            foreach (string k in mat.m_Keywords) m_Keywords.Add(k);
            m_RenderQueue = mat.m_RenderQueue;
        }

        /// <summary>True once the property has been set on this material (the shader sources are not here).</summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));

        private T Get<T>(string name) => m_Props.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => m_Props[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IdToName(nameID), value);
        public float GetFloat(string name) => Get<float>(name);
        public float GetFloat(int nameID) => GetFloat(Shader.IdToName(nameID));

        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public void SetInt(int nameID, int value) => SetInt(Shader.IdToName(nameID), value);
        public int GetInt(string name) => (int)Get<float>(name);
        public int GetInt(int nameID) => GetInt(Shader.IdToName(nameID));

        public void SetColor(string name, Color value) => m_Props[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IdToName(nameID), value);
        public Color GetColor(string name) => m_Props.TryGetValue(name, out object v) ? (v is Color c ? c : v is Vector4 w ? (Color)w : default) : default;
        public Color GetColor(int nameID) => GetColor(Shader.IdToName(nameID));

        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IdToName(nameID), value);
        public Vector4 GetVector(string name) => m_Props.TryGetValue(name, out object v) ? (v is Vector4 w ? w : v is Color c ? (Vector4)c : default) : default;
        public Vector4 GetVector(int nameID) => GetVector(Shader.IdToName(nameID));

        public void SetMatrix(string name, Matrix4x4 value) => m_Props[name] = value;
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(name);

        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
        public Texture GetTexture(string name) => Get<Texture>(name);
        public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
    }
}
