using UnityEngine;

/// <summary>
/// Connection diagnostic panel. Only its "get_pcd" check is reached from the code (the
/// terminal command get_pcd).
/// </summary>
public class ConnectionDiagnostic : MonoBehaviour
{
    public static ConnectionDiagnostic Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Checks that point-cloud data can be fetched from the LiDAR. What the check runs is not
    /// known from the code; until its job is done it only reports that it is not available.
    /// </summary>
    public void GetPCDDoubleCheck()
    {
        Debug.LogWarning("get_pcd: the point-cloud fetch check is not available in this build.");
    }
}
