// Replacement for the Shift UI asset's SliderManager (Michsky.UI.Shift): wraps a UI Slider and keeps its
// value label in step with it.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.Shift
{
    public class SliderManager : MonoBehaviour
    {
        public Slider mainSlider;
        public TextMeshProUGUI valueText;
        public bool useRoundValue;

        private void Awake()
        {
            if (mainSlider == null) mainSlider = GetComponent<Slider>();
            if (mainSlider != null) mainSlider.onValueChanged.AddListener(OnSliderChanged);
            UpdateUI();
        }

        private void OnSliderChanged(float value)
        {
            UpdateUI();
        }

        /// <summary>Writes the slider's value into the label.</summary>
        public void UpdateUI()
        {
            if (mainSlider == null || valueText == null) return;
            valueText.text = useRoundValue ? Mathf.Round(mainSlider.value).ToString() : mainSlider.value.ToString("F1");
        }
    }
}
