/*
 * Extension helpers that format vectors and byte counts and turn a direction into elevation and
 * azimuth angles.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Rendering.PostProcessing;

public static class ExtensionMethods
{
    /// <summary>
    /// Example: (1, 2, 3.04, 0) gives 1.0/2.0/3.0/0.0.
    /// </summary>
    public static string ToCustomString(this Vector4 vector)
    {
        return string.Format("{0}/{1}/{2}/{3}", vector.x.ToString("F1"), vector.y.ToString("F1"), vector.z.ToString("F1"), vector.w.ToString("F1"));
    }

    /// <summary>
    /// Returns (elevation, azimuth) in degrees: x is the atan2 of height over horizontal distance,
    /// and y is signed from +Z about +Y. Example: (1, 0, 1) gives (0, 45). Straight up gives (90,
    /// 0), because the zero horizontal vector yields an angle of 0.
    /// </summary>
    public static Vector2 ToHV(this Vector3 point)
    {
        Vector2 Result = Vector2.zero;
        Vector3 HVector = new Vector3(point.x, 0, point.z).normalized;
        Result.y = Vector3.SignedAngle(Vector3.forward, HVector, Vector3.up);
        float magnitude = new Vector2(point.x, point.z).magnitude;
        Result.x = Mathf.Atan2(point.y, magnitude) * Mathf.Rad2Deg;
        return Result;
    }

    /// <summary>
    /// Uses the largest unit not above the value. Example: 1536 gives "1.5 KB", 1024 gives "1 KB"
    /// and 1 gives "1 Bytes"; 0 or a negative value gives "0 Bytes".
    /// </summary>
    public static string FormatBytes(this long bytes)
    {
        string[] Suffix = { "GB", "MB", "KB", "Bytes" };
        long unit = (long)Math.Pow(1024, Suffix.Length - 1);
        foreach (string suffix in Suffix)
        {
            if (bytes >= unit) return string.Format("{0:##.##} {1}", decimal.Divide(bytes, unit), suffix);
            unit /= 1024;
        }
        return "0 Bytes";
    }
}
