// Replacement for the Modern UI Pack asset's TooltipContent (Michsky.UI.ModernUIPack): the text a tooltip
// shows for the object it sits on.
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class TooltipContent : MonoBehaviour
    {
        public string description = "";
    }
}
