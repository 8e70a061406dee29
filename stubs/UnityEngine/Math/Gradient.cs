// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode
// (engine not available here): colour and alpha keys, evaluated by blending or fixed steps.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        public GradientMode mode = GradientMode.Blend;

        /// <summary>A new gradient is white and opaque (keys at 0 and 1), as in Unity.</summary>
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            // This stub accepts any number of keys, while Unity's gradients hold at most eight
            // colour keys and eight alpha keys.
            set => m_ColorKeys = Sorted(value);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        private static GradientColorKey[] Sorted(GradientColorKey[] keys)
        {
            GradientColorKey[] k = keys == null ? new GradientColorKey[0] : (GradientColorKey[])keys.Clone();
            Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
            return k;
        }

        private static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
        {
            GradientAlphaKey[] k = keys == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])keys.Clone();
            Array.Sort(k, (p, q) => p.time.CompareTo(q.time));
            return k;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_ColorKeys[i].time < time) i++;
                if (i == 0) c = m_ColorKeys[0].color;
                else if (i == n) c = m_ColorKeys[n - 1].color;
                else if (mode == GradientMode.Fixed) c = m_ColorKeys[i].color;
                else
                {
                    GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
                    float span = k1.time - k0.time;
                    c = Color.LerpUnclamped(k0.color, k1.color, span > 0f ? (time - k0.time) / span : 1f);
                }
            }
            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                int i = 0;
                while (i < m && m_AlphaKeys[i].time < time) i++;
                if (i == 0) alpha = m_AlphaKeys[0].alpha;
                else if (i == m) alpha = m_AlphaKeys[m - 1].alpha;
                else if (mode == GradientMode.Fixed) alpha = m_AlphaKeys[i].alpha;
                else
                {
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
                    float span = k1.time - k0.time;
                    alpha = Mathf.LerpUnclamped(k0.alpha, k1.alpha, span > 0f ? (time - k0.time) / span : 1f);
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
