// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder (engine not available here).
// No layout is computed here (nothing is drawn), so a rebuild has nothing to do.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
