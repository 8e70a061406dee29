// Replacement for the Shift UI asset's ModalWindowManager (Michsky.UI.Shift): a modal window with a title
// and description; keeps what it shows and whether it is open, so the state can be read back.
using TMPro;
using UnityEngine;

namespace Michsky.UI.Shift
{
    public class ModalWindowManager : MonoBehaviour
    {
        public TextMeshProUGUI windowTitle;
        public TextMeshProUGUI windowDescription;
        public string titleText = "";
        public string descriptionText = "";
        /// <summary>True while the window is open.</summary>
        public bool isOn;

        /// <summary>Opens the window, showing titleText and descriptionText.</summary>
        public void ModalWindowIn()
        {
            UpdateUI();
            isOn = true;
        }

        public void ModalWindowOut()
        {
            isOn = false;
        }

        /// <summary>Writes titleText and descriptionText (when set) into the labels.</summary>
        public void UpdateUI()
        {
            if (windowTitle != null && !string.IsNullOrEmpty(titleText)) windowTitle.text = titleText;
            if (windowDescription != null && !string.IsNullOrEmpty(descriptionText)) windowDescription.text = descriptionText;
        }
    }
}
