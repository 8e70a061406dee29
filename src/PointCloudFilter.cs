using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The point filters' panel: the intensity range (its range slider, the label of its maximum and
/// the range itself, whose maximum follows the intensity upper limit) and the space filter switch
/// (turned on and off by Global's exhibition mode).
/// </summary>
public class PointCloudFilter : MonoBehaviour
{
    public static PointCloudFilter Instance;

    [Header("Intensity filter")]
    public Michsky.UI.ModernUIPack.RangeSlider IntensityRangeSlider;
    public TextMeshProUGUI IntensityRangeMax;
    /// <summary>
    /// The intensity values let through, from min to max.
    /// </summary>
    public ValueRange IntensityRange = new ValueRange();

    [Header("Space filter")]
    public Michsky.UI.Shift.SwitchManager SpaceFilterSwitch;

    [Serializable]
    public class ValueRange
    {
        public float min;
        public float max = 256;
    }

    private void Awake()
    {
        Instance = this;
    }
}
