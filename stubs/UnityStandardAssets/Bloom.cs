// Stand-in for the Standard Assets image effect UnityStandardAssets.ImageEffects.Bloom
// (asset not available here). Nothing is rendered; only the component and its enabled state exist.
namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : UnityEngine.MonoBehaviour
    {
    }
}
