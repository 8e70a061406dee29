// Replacement for the Shift UI asset's MainButton (Michsky.UI.Shift): a button whose three visual states
// (normal, highlighted, pressed) each have a label.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class MainButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText;
        public TextMeshProUGUI highlightedText;
        public TextMeshProUGUI pressedText;
    }
}
