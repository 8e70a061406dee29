/*
 * Registers terminal commands through RegisterCommand attributes, each declaring its argument
 * counts. Most handlers read one typed argument, check a range where one is given, and then write
 * the value into a singleton or call one of its methods. The two chat commands share state through
 * the chat client's key. Chat_GetPermission derives an AES key from the typed phrase, decrypts the
 * stored key text and stores the result. Chat is refused until that key is non-empty.
 */
using System;
using System.IO;
using BestHTTP;
using CommandTerminal;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;

public class RegisterMyCommand : MonoBehaviour
{
    [RegisterCommand(Name = "Set_Complexity", Help = "Switch system complexity level", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandSwitchComplexity(CommandArg[] args)
    {
        int complexityIndex = args[0].Int;
        // Valid indices are 0 to 3 inclusive; a value such as 4 is logged and the controller is
        // left untouched.
        if (complexityIndex < 0 || complexityIndex > 3)
        {
            Terminal.Log("Invalid complexity index. Must be between 0 and 3.");
            return;
        }
        EditionController.Instance.UISwitchComplexity(complexityIndex);
    }

    [RegisterCommand(Name = "Set_UsePluto", Help = "Switch to Pluto Data mode, which is currently only available for the Pluto project and only works for playback in the Bag data format.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandUsePluto(CommandArg[] args)
    {
        bool UsePluto = args[0].Bool;

        Global.Instance.IsPluto = UsePluto;
    }

    [RegisterCommand(Name = "Set_BBoxWireframeHDR", Help = "Adjust the HDR intensity of the wireframe in the bounding box, must be between 0 and 5.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandSetBBoxWireframeHDR(CommandArg[] args)
    {
        float BBoxWireframe = args[0].Float;
        // Both ends are inclusive, so 0 and 5 are accepted; an out-of-range value only logs and
        // leaves the current intensity unchanged.
        if (BBoxWireframe < 0 || BBoxWireframe > 5)
        {
            Terminal.Log("Invalid value. Must be between 0 and 5.");
            return;
        }
        Global.Instance.BBoxWireframeHDR = BBoxWireframe;
    }

    [RegisterCommand(Name = "Set_UntrackedBBoxHDR", Help = "Adjust the HDR intensity of objects that are not successfully tracked by the algorithm, must be between 0 and 5.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandUntrackedBBoxHDR(CommandArg[] args)
    {
        float UntrackedBBoxHDR = args[0].Float;
        // Same inclusive 0 to 5 range as the wireframe intensity; rejected values leave the
        // setting as it was.
        if (UntrackedBBoxHDR < 0 || UntrackedBBoxHDR > 5)
        {
            Terminal.Log("Invalid value. Must be between 0 and 5.");
            return;
        }
        Global.Instance.UntrackedBBoxHDR = UntrackedBBoxHDR;
    }

    [RegisterCommand(Name = "Set_AIFunctions", Help = "Switch on/off AI releated functions.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandAIFunctions(CommandArg[] args)
    {
        bool TurnOnAIFunctions = args[0].Bool;
        EditionController.Instance.SwitchIndependentItems_AI(TurnOnAIFunctions);
    }


    [RegisterCommand(Name = "Set_MarketingFunctions", Help = "Switch on/off Marketing releated functions.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandMarketingFunctions(CommandArg[] args)
    {
        bool TurnOnMarketingFunctions = args[0].Bool;
        EditionController.Instance.SwitchIndependentItems_Marketing(TurnOnMarketingFunctions);
    }

    [RegisterCommand(Name = "Set_DoNotResetPose", Help = "Set pose reset on/off when change local data player file.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandDoNotResetPose(CommandArg[] args)
    {
        bool DoNotResetPose = args[0].Bool;
        LocalDataController.Instance.DoNotResetPose = DoNotResetPose;
    }

    [RegisterCommand(Name = "Set_CameraFusionTask", Help = "Manually initialize the necessary preset functions for the camera point cloud fusion function.", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandCameraFusionTask(CommandArg[] args)
    {
        _ = args[0].Bool;
        CamViewConfig.Instance.InitializeCVC();
    }

    [RegisterCommand(Name = "Set_RELOptimization", Help = "Optimization Robin E Lite Data.", MaxArgCount = 0)]
    public static void CommandRELOptimization(CommandArg[] args)
    {
        // Takes no argument and flips the current flag, so running the command twice restores the
        // original setting.
        bool EnableOptimization = DataOptimization.Instance.EnableOptimization;
        DataOptimization.Instance.EnableOptimization = !EnableOptimization;
    }

    [RegisterCommand(Name = "Get_CurrentPoints", Help = "Get all points which metaview received in current frame", MinArgCount = 0, MaxArgCount = 0)]
    public static void CommandGetCurrentPoints(CommandArg[] args)
    {
        PointCloud.Instance.CurrentFramePMI.SavePMIAsCSV();
    }

    [RegisterCommand(Name = "Admin_ClearPlayerPrefs", Help = "Force delete all PlayerPrefs, don't touch it if you don't know how it work!", MaxArgCount = 0)]
    public static void CommandClearPlayerPrefs(CommandArg[] args)
    {
        PlayerPrefs.DeleteAll();
        Terminal.Log("All PlayerPrefs cleared.");
    }

    [RegisterCommand(Name = "Admin_RecordSDKLog", Help = "Start recording LiDAR SDK log", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandRecordSDKLog(CommandArg[] args)
    {
        int value = args[0].Int;

        // Only 0 and 1 are accepted; 0 turns SDK logging off, 1 turns it on, and any other value
        // is only logged.
        if (value == 0 || value == 1)
        {
            bool useLog = value == 0 ? false : true;
            Global.Instance.Advanced_SDKLog(useLog);
        }
        else
        {
            Terminal.Log("Invalid SDKLog value. Must be between 0 or 1.");
        }
    }

    [RegisterCommand(Name = "Admin_GetUIHierarchy", Help = "Get UI Hierarchy which you click", MaxArgCount = 0)]
    public static void CommandGetUIHierarchy(CommandArg[] args)
    {
        // Also a toggle with no argument; the new state is echoed so the user can see which way it
        // flipped.
        bool EnableGetUIHierarchy = AdminTools.Instance.EnableGetUIHierarchy;
        AdminTools.Instance.EnableGetUIHierarchy = !EnableGetUIHierarchy;
        Terminal.Log("Enable Get UI Hierarchy " + AdminTools.Instance.EnableGetUIHierarchy);
    }

    [RegisterCommand(Name = "Chat", Help = "Chat with metaview", MinArgCount = 1, MaxArgCount = 100)]
    public static void CommandChat(CommandArg[] args)
    {
        string msg = "";
        // Joins every argument with single spaces, so the arguments hello and world become "hello
        // world"; up to 100 words are accepted.
        for (int i = 0; i < args.Length; i++)
        {
            msg = msg + (i > 0 ? " " : "") + args[i].String;
        }
        // An empty key means Chat_GetPermission has not succeeded in this session.
        if (string.IsNullOrEmpty(OpenAIClient.Instance.apiKey))
        {
            Terminal.Log("No permission to use chat with metaview");
        }
        else
        {
            // The reply is handled by the OnResponseReceived callback rather than returned here.
            OpenAIClient.Instance.PostMsg(msg, OnResponseReceived);
        }
    }

    private static void OnResponseReceived(string response)
    {
        // Appends the chat client's stopwatch elapsed time, in seconds, to the logged reply.
        Terminal.Log("Metaview: " + response + " (回复用时" + OpenAIClient.Instance.stopwatch.Elapsed.TotalSeconds + "s)");
    }

    [RegisterCommand(Name = "Chat_GetPermission", Help = "Enter a string that every employee should know to get permission", MinArgCount = 1, MaxArgCount = 1)]
    public static void CommandChatGetPermission(CommandArg[] args)
    {
        // A wrong phrase usually makes decryption throw, and DecryptKeyA then returns its failure
        // text, which lacks the marker and falls to the error branch; the marker check also
        // rejects text that decrypts without error but is not the expected key.
        string str = DecryptKeyA(args[0].String);
        if (str.Contains("BeiMCK"))
        {
            OpenAIClient.Instance.apiKey = str;
            Terminal.Log("Chat with metaview get permission success!");
        }
        else
        {
            Terminal.Log("Wrong Password!");
        }
    }

    const string keyA = "<ENCRYPTED_API_KEY>";

    /// <summary>
    /// Derives the key from the caller's phrase and a fixed salt, then decrypts keyA; any
    /// exception, such as bad padding from a wrong key or malformed Base64, becomes a failure
    /// string instead of propagating.
    /// </summary>
    static string DecryptKeyA(string Input)
    {
        byte[] key = GenerateKey(Input, "<KEY_DERIVATION_SALT>");

        try
        {
            return Decrypt(keyA, key);
        }
        catch (Exception)
        {
            return "Wrong Password!";
        }
    }
    static byte[] GenerateKey(string password, string salt)
    {
        // PBKDF2 with 10000 iterations; 32 bytes gives a 256-bit AES key, and the same phrase and
        // salt always yield the same key.
        using (var keyDerivationFunction = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(salt), 10000))
        {
            return keyDerivationFunction.GetBytes(32);
        }
    }
    static string Decrypt(string cipherText, byte[] key)
    {
        // The decoded payload is a 16-byte IV followed by the cipher text; reading the IV off the
        // front of the stream leaves the CryptoStream to decrypt only the remainder.
        byte[] fullCipher = Convert.FromBase64String(cipherText);

        using (Aes aesAlgorithm = Aes.Create())
        {
            using (MemoryStream msDecrypt = new MemoryStream(fullCipher))
            {
                byte[] iv = new byte[16];
                msDecrypt.Read(iv, 0, iv.Length);
                using (ICryptoTransform decryptor = aesAlgorithm.CreateDecryptor(key, iv))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // The decrypted bytes are decoded as text, UTF-8 by default, and
                            // returned whole.
                            return srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
        }
    }

    [RegisterCommand(Name = ".net", Help = "Check .net status in current system.", MaxArgCount = 0)]
    public static void CommandCheckDotNet(CommandArg[] args)
    {
        CheckDotNet.CheckDNet();
    }

    [RegisterCommand(Name = "get_pcd", Help = "Check get_pcd status in current system.", MaxArgCount = 0)]
    public static void CommandCheckget_pcd(CommandArg[] args)
    {
        ConnectionDiagnostic.Instance.GetPCDDoubleCheck();
    }


}
