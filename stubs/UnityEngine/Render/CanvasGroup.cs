// Stand-in for Unity's UnityEngine.CanvasGroup (engine not available here): the group alpha and
// interaction flags are kept; nothing is drawn.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool blocksRaycasts { get; set; } = true;
    }
}
