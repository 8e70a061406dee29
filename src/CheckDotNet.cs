/*
 * Reports whether the dotnet command can be run by launching "dotnet --version" as a hidden child
 * process. The outcome, and the version on success, is logged to the Unity console.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class CheckDotNet : MonoBehaviour
{
    void Start()
    {
        
    }
    
    /// <summary>
    /// Runs the check from the component's context menu in the Editor, which lists only instance
    /// methods.
    /// </summary>
    [ContextMenu("DotNetCheck")]
    void CheckDNetFromMenu()
    {
        CheckDNet();
    }

    /// <summary>
    /// Static, so other code can call it without a component instance.
    /// </summary>
    public static void CheckDNet()
    {
        if (!IsDotNetInstalled())
        {
            UnityEngine.Debug.LogError(".NET is not installed on this system.");
        }
        else
        {
            UnityEngine.Debug.Log(".NET is installed on this system.");
        }
    }

    static bool IsDotNetInstalled()
    {
        try
        {
            using Process process = new Process();
            process.StartInfo.FileName = "dotnet";
            process.StartInfo.Arguments = "--version";
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            // Start throws when no dotnet executable can be found, and the catch below turns that
            // into false.
            process.Start();

            // Reading all output before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            // A non-zero exit code falls through to the final false without an error log.
            if (process.ExitCode == 0)
            {
                UnityEngine.Debug.Log(".NET version: " + output.Trim());
                return true;
            }
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError("Error checking .NET installation: " + ex.Message);
        }

        return false;
    }
}
