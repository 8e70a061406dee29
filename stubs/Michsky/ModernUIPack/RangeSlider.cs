// Replacement for the Modern UI Pack asset's RangeSlider (Michsky.UI.ModernUIPack): a low/high pair of UI
// sliders sharing one range.
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    public class RangeSlider : MonoBehaviour
    {
        public Slider minSlider;
        public Slider maxSlider;
        public float maxValue = 1f;
    }
}
