// Stand-in for Unity's UnityEngine.Animator and AnimatorStateInfo (engine not available here): it keeps
// the state each layer was told to play and the parameter values; no clip is evaluated.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public int shortNameHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }

        public bool IsName(string name) => m_Name == name || (m_Name != null && m_Name.EndsWith("." + name)) ||
                                           (m_Name != null && "Base Layer." + m_Name == name);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_StateTimes = new Dictionary<int, float>();
        private readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        /// <summary>Stand-in only: the state name last played or cross-faded on the layer (null if none).</summary>
        public string GetCurrentStateName(int layerIndex) => m_States.TryGetValue(layerIndex, out string s) ? s : null;

        public static int StringToHash(string name)
        {
            // A stable hash of the name (Unity's own hash values are not reproduced).
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            m_States[l] = stateName;
            m_StateTimes[l] = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer, 0f);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName, -1, 0f);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string name = GetCurrentStateName(layerIndex);
            return new AnimatorStateInfo
            {
                m_Name = name,
                shortNameHash = name != null ? StringToHash(name) : 0,
                fullPathHash = name != null ? StringToHash("Base Layer." + name) : 0,
                normalizedTime = m_StateTimes.TryGetValue(layerIndex, out float t) ? t : 0f,
                length = 1f,
                speed = 1f
            };
        }

        private T Get<T>(string name) => m_Params.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => Get<int>(name);

        /// <summary>The trigger stays set until ResetTrigger (no state machine consumes it here).</summary>
        public void SetTrigger(string name) => m_Triggers.Add(name);
        public void ResetTrigger(string name) => m_Triggers.Remove(name);

        /// <summary>Stand-in only: whether the trigger is set.</summary>
        public bool IsTriggerSet(string name) => m_Triggers.Contains(name);
    }
}
