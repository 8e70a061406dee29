using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The standalone settings. They live in Application.streamingAssetsPath/SysConfig.txt, one
/// "Name=value" line per public field below. The file is read in Awake, so the values are there
/// before any Start runs; RewriteConfig writes the fields back, but only when the text differs
/// from what the file holds. Flags are "1"/"0" strings, numbers are strings that the callers parse.
/// When IsStandalone is false the callers keep their settings in PlayerPrefs instead.
/// </summary>
public class SysConfig : MonoBehaviour
{
    public static SysConfig Instance;

    /// <summary>
    /// Name of the settings file inside Application.streamingAssetsPath.
    /// </summary>
    public const string FileName = "SysConfig.txt";

    #region 程序
    /// <summary>
    /// Settings come from this file when true, from PlayerPrefs when false.
    /// </summary>
    public bool IsStandalone = true;
    /// <summary>
    /// "2" is the editor edition (editor camera and fence gizmos).
    /// </summary>
    public string Edition = "1";
    public string Version = "1.0.0";
    public string ReleaseTime = "2025-01-01";
    /// <summary>
    /// Version of the LiDAR SDK, written after a connection.
    /// </summary>
    public string SDK = "";
    /// <summary>
    /// Index of MultiLanguage.PresetLanguage: 0 Chinese, 1 English, 2 Japanese, 3 Korean.
    /// </summary>
    public string Language = "1";
    /// <summary>
    /// "1": the language is taken from the system language.
    /// </summary>
    public string FirstTimeStartUp = "0";
    /// <summary>
    /// Size of the per-frame point buffers.
    /// </summary>
    public int MAXPOINTS = 300000;
    /// <summary>
    /// Size of the per-frame byte buffers (16 bytes per point).
    /// </summary>
    public int MAXBYTES = 4800000;
    #endregion

    #region 视觉
    public string ColorMode = "0";
    public string TextureIndex = "0";
    public string BGIntensity = "100";
    public string IntensityRangeLimit = "256";
    public string DistanceRangeLimit = "100";
    public string PixelSize = "3";
    public string DynamicDecay = "0";
    public string StaticDecay = "0";
    public string FontSize = "3";
    public string EnableGrid = "0";
    public string AlignLabels = "1";
    public string NoLogo = "0";
    public string TextLength64 = "0";
    #endregion

    #region 网络
    public string IPLock = "1";
    public string PortLock = "1";
    public string RecordIP = "127.0.0.1";
    public string RecordPort = "8010";
    public string O_IPLock = "1";
    public string O_PortLock = "1";
    public string O_RecordIP = "127.0.0.1";
    public string O_RecordPort = "8020";
    /// <summary>
    /// "ip:port" of LiDAR A-D; empty leaves the built-in address.
    /// </summary>
    public string LiDARAIP_Port = "127.0.0.1:8010";
    public string LiDARBIP_Port = "127.0.0.1:8010";
    public string LiDARCIP_Port = "127.0.0.1:8010";
    public string LiDARDIP_Port = "127.0.0.1:8010";
    #endregion

    #region 调试
    /// <summary>
    /// "min/max" ranges of the debug filters, empty when not set.
    /// </summary>
    public string DebugScanline = "";
    public string DebugIndex = "";
    public string DebugScanlineSequence = "";
    public string DebugAxisDistance = "";
    public string DebugUniversal = "";
    #endregion

    /// <summary>
    /// Lines of the file whose name is no field here; written back unchanged.
    /// </summary>
    private readonly List<string> unknownLines = new List<string>();
    private readonly object fileLock = new object();

    /// <summary>
    /// Full path of the settings file.
    /// </summary>
    public static string ConfigPath
    {
        get { return Path.Combine(Application.streamingAssetsPath, FileName); }
    }

    private void Awake()
    {
        Instance = this;
        LoadConfig();
    }

    /// <summary>
    /// Reads the settings file into the fields. A missing file leaves the defaults; a value that
    /// does not parse for an int or bool field leaves that field as it was.
    /// </summary>
    public void LoadConfig()
    {
        lock (fileLock)
        {
            unknownLines.Clear();
            string path = ConfigPath;
            if (!File.Exists(path))
            {
                Debug.LogWarning("SysConfig: no settings file at " + path + ", defaults are used.");
                return;
            }

            foreach (string rawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int eq = line.IndexOf('=');
                FieldInfo field = eq > 0 ? GetSettingField(line.Substring(0, eq).Trim()) : null;
                if (field == null)
                {
                    unknownLines.Add(rawLine);
                    continue;
                }
                string value = line.Substring(eq + 1).Trim();
                if (field.FieldType == typeof(string))
                {
                    field.SetValue(this, value);
                }
                else if (field.FieldType == typeof(int))
                {
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                    {
                        field.SetValue(this, i);
                    }
                    else
                    {
                        Debug.LogWarning("SysConfig: " + field.Name + "=" + value + " is not a whole number.");
                    }
                }
                else if (field.FieldType == typeof(bool))
                {
                    if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        field.SetValue(this, true);
                    }
                    else if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase))
                    {
                        field.SetValue(this, false);
                    }
                    else
                    {
                        Debug.LogWarning("SysConfig: " + field.Name + "=" + value + " is not 0 or 1.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes every setting back to the file, one "Name=value" line each in declaration order,
    /// followed by the lines this class did not know. Nothing is written when the file already
    /// holds exactly this text.
    /// </summary>
    public void RewriteConfig()
    {
        lock (fileLock)
        {
            string text = BuildConfigText();
            string path = ConfigPath;
            try
            {
                if (File.Exists(path) && File.ReadAllText(path, Encoding.UTF8) == text)
                {
                    return;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, text, new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Debug.LogError("SysConfig: cannot write " + path + ": " + ex.Message);
            }
        }
    }

    /// <summary>
    /// The text RewriteConfig writes for the current values.
    /// </summary>
    public string BuildConfigText()
    {
        StringBuilder sb = new StringBuilder();
        foreach (FieldInfo field in GetSettingFields())
        {
            object value = field.GetValue(this);
            string s;
            if (value is bool b)
            {
                s = b ? "1" : "0";
            }
            else if (value is int i)
            {
                s = i.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // A value is one line: line breaks would split it.
                s = ((string)value ?? "").Replace("\r", " ").Replace("\n", " ");
            }
            sb.Append(field.Name).Append('=').Append(s).Append('\n');
        }
        foreach (string line in unknownLines)
        {
            sb.Append(line).Append('\n');
        }
        return sb.ToString();
    }

    private static IEnumerable<FieldInfo> GetSettingFields()
    {
        foreach (FieldInfo field in typeof(SysConfig).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            if (field.FieldType == typeof(string) || field.FieldType == typeof(int) || field.FieldType == typeof(bool))
            {
                yield return field;
            }
        }
    }

    private static FieldInfo GetSettingField(string name)
    {
        foreach (FieldInfo field in GetSettingFields())
        {
            if (field.Name == name)
            {
                return field;
            }
        }
        return null;
    }
}
