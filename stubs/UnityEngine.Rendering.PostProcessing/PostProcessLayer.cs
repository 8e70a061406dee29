// Stand-in for the Post Processing Stack v2 component UnityEngine.Rendering.PostProcessing.PostProcessLayer
// (package not available here). Nothing is rendered; the anti-aliasing mode is kept.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing
        }

        public Antialiasing antialiasingMode;
    }
}
