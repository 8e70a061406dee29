// Stand-in for Unity's UnityEngine.Shader (engine not available here): a named shader, property
// ids and the global shader property table. Nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly List<string> s_Names = new List<string>();
        private static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();
        private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();

        private Shader(string shaderName) { name = shaderName; }

        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;

        /// <summary>
        /// The project's shaders are not here, so every name is known: the same name always gives the
        /// same Shader. An empty or null name gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
                {
                    shader = new Shader(name);
                    s_Shaders[name] = shader;
                }
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id))
                {
                    id = s_Names.Count + 1;
                    s_Ids[name] = id;
                    s_Names.Add(name);
                }
                return id;
            }
        }

        internal static string IdToName(int id)
        {
            lock (s_Ids)
            {
                return id >= 1 && id <= s_Names.Count ? s_Names[id - 1] : "<id " + id + ">";
            }
        }

        private static T GetGlobal<T>(string name)
        {
            lock (s_Globals)
            {
                return s_Globals.TryGetValue(name, out object v) && v is T t ? t : default;
            }
        }

        private static void SetGlobal(string name, object value)
        {
            lock (s_Globals) s_Globals[name] = value;
        }

        public static void SetGlobalFloat(string name, float value) => SetGlobal(name, value);
        public static void SetGlobalFloat(int nameID, float value) => SetGlobal(IdToName(nameID), value);
        public static void SetGlobalInt(string name, int value) => SetGlobal(name, (float)value);
        public static void SetGlobalInt(int nameID, int value) => SetGlobal(IdToName(nameID), (float)value);
        public static void SetGlobalColor(string name, Color value) => SetGlobal(name, value);
        public static void SetGlobalColor(int nameID, Color value) => SetGlobal(IdToName(nameID), value);
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobal(name, value);
        public static void SetGlobalVector(int nameID, Vector4 value) => SetGlobal(IdToName(nameID), value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => SetGlobal(name, value);
        public static void SetGlobalTexture(string name, Texture value) => SetGlobal(name, value);
        public static void SetGlobalTexture(int nameID, Texture value) => SetGlobal(IdToName(nameID), value);

        public static float GetGlobalFloat(string name) => GetGlobal<float>(name);
        public static float GetGlobalFloat(int nameID) => GetGlobal<float>(IdToName(nameID));
        public static int GetGlobalInt(string name) => (int)GetGlobal<float>(name);
        public static Color GetGlobalColor(string name) => GetGlobal<Color>(name);
        public static Vector4 GetGlobalVector(string name) => GetGlobal<Vector4>(name);
        public static Matrix4x4 GetGlobalMatrix(string name) => GetGlobal<Matrix4x4>(name);
        public static Texture GetGlobalTexture(string name) => GetGlobal<Texture>(name);

        public static void EnableKeyword(string keyword) { lock (s_GlobalKeywords) s_GlobalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { lock (s_GlobalKeywords) s_GlobalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { lock (s_GlobalKeywords) return s_GlobalKeywords.Contains(keyword); }
    }
}
