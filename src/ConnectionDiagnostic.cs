using System;
using System.Collections.Generic;
using System.IO;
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
    /// Checks whether the get_pcd program (which fetches point clouds from the LiDAR) is on this
    /// system: on the PATH or in StreamingAssets, as the .net command checks for dotnet.
    /// </summary>
    public void GetPCDDoubleCheck()
    {
        List<string> folders = new List<string>((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator));
        folders.Add(Application.streamingAssetsPath);
        foreach (string folder in folders)
        {
            string path = Path.Combine(folder, "get_pcd");
            if (folder.Length > 0 && File.Exists(path))
            {
                Debug.Log("get_pcd is installed on this system: " + path);
                return;
            }
        }
        Debug.LogError("get_pcd is not installed on this system.");
    }
}
