// Replacement for the Shift UI asset's MainPanelButton (Michsky.UI.Shift): a main-menu button whose three
// visual states (normal, highlighted, pressed) each have a label.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class MainPanelButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI normalText;
        public TextMeshProUGUI highlightedText;
        public TextMeshProUGUI pressedText;
    }
}
