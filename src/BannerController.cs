/*
 * Handlers for UI events that copy an input field's text, a slider's value and a selector's chosen
 * color onto one TextMeshPro label.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour
{
    public TextMeshProUGUI BannerText;
    public List<Color> colors;

    public void ChangeBannerText(TMP_InputField content)
    {
        BannerText.text = content.text;
    }

    public void ChangeBannerSize(Slider size)
    {
        BannerText.fontSize = size.value;
    }

    public void ChangeBannerColor(Michsky.UI.Shift.HorizontalSelector colorSelector)
    {
        // The selector's index picks an entry from colors by position, so colors needs at least as
        // many entries as the selector has options.
        BannerText.color = colors[colorSelector.index];
    }
}
