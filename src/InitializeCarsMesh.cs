using UnityEngine;

/// <summary>
/// Holds the parent of the car meshes of the live web source; they are hidden when local playback
/// starts.
/// </summary>
public class InitializeCarsMesh : MonoBehaviour
{
    public static InitializeCarsMesh Instance;

    /// <summary>
    /// Parent of all car meshes.
    /// </summary>
    public Transform carGrandParent;

    private void Awake()
    {
        Instance = this;
    }
}
