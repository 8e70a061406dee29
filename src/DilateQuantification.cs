using UnityEngine;

/// <summary>
/// Quantification of the frames played. The local data player sets PauseStore while it is
/// paused, so no frame is stored then.
/// </summary>
public class DilateQuantification : MonoBehaviour
{
    public static DilateQuantification Instance;

    /// <summary>
    /// True while local playback is paused.
    /// </summary>
    public bool PauseStore;

    private void Awake()
    {
        Instance = this;
    }
}
