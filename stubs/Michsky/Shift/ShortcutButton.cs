// Replacement for the Shift UI asset's ShortcutButton (Michsky.UI.Shift): a button with a text that
// UpdateUI pushes to its label.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class ShortcutButton : MonoBehaviour
    {
        public string buttonText = "";
        public TextMeshProUGUI textObj;

        public void UpdateUI()
        {
            if (textObj != null) textObj.text = buttonText;
        }
    }
}
