using UnityEngine;

/// <summary>
/// The intensity legend: the highest intensity value it shows (the intensity range limit).
/// </summary>
public class ShowIntensityValue : MonoBehaviour
{
    public static ShowIntensityValue Instance;

    /// <summary>
    /// Intensity upper limit: 256, 4096, 65536 or a value set in between.
    /// </summary>
    public int MaxValue = 256;

    private void Awake()
    {
        Instance = this;
    }
}
