// Replacement for the Modern UI Pack asset's UIGradient (Michsky.UI.ModernUIPack): the gradient effect of a
// UI graphic (its gradient and offset; nothing is drawn here).
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class UIGradient : MonoBehaviour
    {
        public Gradient EffectGradient;
        public float Offset;
    }
}
