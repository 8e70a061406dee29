// Replacement for the Shift UI asset's EditorDemoPositionFix (Michsky.UI.Shift): UIFix rebuilds the
// layout of the canvas after its texts change.
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.Shift
{
    public class EditorDemoPositionFix : MonoBehaviour
    {
        public void UIFix()
        {
            RectTransform rect = GetComponent<RectTransform>();
            if (rect != null) LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }
    }
}
