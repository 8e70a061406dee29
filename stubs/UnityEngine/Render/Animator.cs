// Stand-in for Unity's UnityEngine.Animator (engine not available here): it keeps
// the state each layer was told to play; no clip is evaluated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_StateTimes = new Dictionary<int, float>();

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            int l = layer < 0 ? 0 : layer;
            m_States[l] = stateName;
            m_StateTimes[l] = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, 0f);
    }
}
