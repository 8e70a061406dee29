// Replacement for the Shift UI asset's SettingsButton (Michsky.UI.Shift): a settings entry with a title
// label and a description.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class SettingsButton : MonoBehaviour
    {
        public string title = "";
        public string buttonTitle = "";
        public string description = "";
        public TextMeshProUGUI buttonTitleObj;
    }
}
