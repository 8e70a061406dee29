using UnityEngine;

/// <summary>
/// Holds the parent of all point-cloud meshes, which Global mirrors through its scale.
/// </summary>
public class PointsRotater : MonoBehaviour
{
    public static PointsRotater Instance;

    /// <summary>
    /// Parent of the point-cloud meshes.
    /// </summary>
    public Transform PointCloudPool;

    private void Awake()
    {
        Instance = this;
    }
}
