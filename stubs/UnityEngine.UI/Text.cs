// Stand-in for Unity's legacy UnityEngine.UI.Text (engine not available here).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
    }
}
