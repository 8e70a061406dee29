/*
 * Runs a hidden debug view whose range limits decide which points are drawn. Start hides the DEBUG
 * button, and one second later InitializeUI loads each "min/max" range from SysConfig into the
 * fields and input boxes. Update reveals the button and opens the Debug panel after repeated
 * backquote presses while the terminal is closed. Each Debug_Change method parses one input box,
 * keeps min below max and saves the pair back to SysConfig. Debug_SwitchDebugMode sets
 * UseUniversalValue, which IsPointShown reads to either pass every point or apply the scanline,
 * index and axis-distance limits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class DebugMode : MonoBehaviour
{
    [HideInInspector] public int DebugType;
    /// <summary>
    /// Counts backquote presses; it is never reset, so once past four every press reopens debug
    /// mode.
    /// </summary>
    private int BackQuotePressCount = 0;

    public GameObject DEBUGButton;
    public GameObject LastDebugModeGameObject;

    public TMP_InputField MaxScanline;
    public TMP_InputField MinScanline;
    public TMP_InputField MaxIndex;
    public TMP_InputField MinIndex;
    public TMP_InputField MaxScanlineSequence;
    public TMP_InputField MinScanlineSequence;
    public TMP_InputField MaxAxisDistance;
    public TMP_InputField MinAxisDistance;
    public TMP_InputField MaxUniversal;
    public TMP_InputField MinUniversal;

    /// <summary>
    /// Defaults in effect until InitializeUI runs; they match its fallbacks.
    /// </summary>
    [HideInInspector] public int MaxScanlineValue = 40;
    [HideInInspector] public int MinScanlineValue = 0;
    [HideInInspector] public int MaxIndexValue = 600;
    [HideInInspector] public int MinIndexValue = 0;
    [HideInInspector] public int MaxScanlineSequenceValue = 2100;
    [HideInInspector] public int MinScanlineSequenceValue = 0;
    [HideInInspector] public int MaxUniversalValue = 100;
    [HideInInspector] public int MinUniversalValue = 0;
    [HideInInspector] public float MaxAxisDistanceValue = 500f;
    [HideInInspector] public float MinAxisDistanceValue;
    [HideInInspector] public bool UseUniversalValue = true;

    public static DebugMode Instance;
    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        DEBUGButton.SetActive(false);
        // Until the coroutine finishes, the field defaults above apply.
        StartCoroutine(InitializeUI());
        UseUniversalValue = true;
    }

    IEnumerator InitializeUI()
    {
        // SysConfig.Instance is read only after this delay and must be set by then.
        yield return new WaitForSeconds(1);
        List<string> conf = new List<string>();
        if (!string.IsNullOrEmpty(SysConfig.Instance.DebugScanline))
        {
            // Each setting is "min/max": conf[0] is the minimum and conf[1] the maximum; text
            // without a '/' or with a non-number makes the indexing or Parse throw.
            conf = SysConfig.Instance.DebugScanline.Split('/').ToList();
            MinScanlineValue = int.Parse(conf[0]);
            MaxScanlineValue = int.Parse(conf[1]);
            MinScanline.text = conf[0];
            MaxScanline.text = conf[1];
            conf.Clear();
        } else
        {
            MinScanlineValue = 0;
            MaxScanlineValue = 40;
            MinScanline.text = "0";
            MaxScanline.text = "40";
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.DebugIndex))
        {
            conf = SysConfig.Instance.DebugIndex.Split('/').ToList();
            MinIndexValue = int.Parse(conf[0]);
            MaxIndexValue = int.Parse(conf[1]);
            MinIndex.text = conf[0];
            MaxIndex.text = conf[1];
            conf.Clear();
        } else
        {
            MinIndexValue = 0;
            MaxIndexValue = 600;
            MinIndex.text = "0";
            MaxIndex.text = "600";
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.DebugScanlineSequence))
        {
            conf = SysConfig.Instance.DebugScanlineSequence.Split('/').ToList();
            MinScanlineSequenceValue = int.Parse(conf[0]);
            MaxScanlineSequenceValue = int.Parse(conf[1]);
            MinScanlineSequence.text = conf[0];
            MaxScanlineSequence.text = conf[1];
            conf.Clear();
        } else 
        {
            MinScanlineSequenceValue = 0;
            MaxScanlineSequenceValue = 2100;
            MinScanlineSequence.text = "0";
            MaxScanlineSequence.text = "2100";
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.DebugAxisDistance))
        {
            conf = SysConfig.Instance.DebugAxisDistance.Split('/').ToList();
            // Axis distances are parsed as floats, so fractional limits are allowed; the other
            // ranges are ints.
            MinAxisDistanceValue = float.Parse(conf[0]);
            MaxAxisDistanceValue = float.Parse(conf[1]);
            MinAxisDistance.text = conf[0];
            MaxAxisDistance.text = conf[1];
            conf.Clear();
        } else
        {
            MinAxisDistanceValue = 0;
            MaxAxisDistanceValue = 500;
            MinAxisDistance.text = "0";
            MaxAxisDistance.text = "500";
        }

        if (!string.IsNullOrEmpty(SysConfig.Instance.DebugUniversal))
        {
            conf = SysConfig.Instance.DebugUniversal.Split('/').ToList();
            MinUniversalValue = int.Parse(conf[0]);
            MaxUniversalValue = int.Parse(conf[1]);
            MinUniversal.text = conf[0];
            MaxUniversal.text = conf[1];
            conf.Clear();
        } else
        {
            MinUniversalValue = 0;
            MaxUniversalValue = 100;
            MinUniversal.text = "0";
            MaxUniversal.text = "100";
        }
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote) && GlobalRef.Instance.Terminal.IsClosed)
        {
            // The first four presses are only counted; the fifth and every later one reach the
            // code below.
            if (BackQuotePressCount < 4)
            {
                BackQuotePressCount++;
                return;
            }
            if (!DEBUGButton.activeSelf) { DEBUGButton.SetActive(true); }
            // The guards keep an already open panel from being opened again.
            if (!PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Debug)) { PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Debug); }
            Global.Instance.Notifications("DEBUG MODE", "DEBUG MODE READY", true);
            UnityEngine.Debug.Log("DEBUG MODE READY");
        }

    }

    public void Debug_ChangeScanline(bool IsMax) {
        if (IsMax) {
            // Max may not fall below min: with min 10, entering 5 stores and shows 11. Equal
            // values are accepted.
            MaxScanlineValue = int.Parse(MaxScanline.text);
            if (MaxScanlineValue < MinScanlineValue) {
                MaxScanlineValue = MinScanlineValue + 1;
                MaxScanline.text = MaxScanlineValue.ToString();
            }
        }
        else {
            // With max 40, entering 50 as min stores and shows 39.
            MinScanlineValue = int.Parse(MinScanline.text);
            if (MaxScanlineValue < MinScanlineValue) {
                MinScanlineValue = MaxScanlineValue - 1;
                MinScanline.text = MinScanlineValue.ToString();
            }
        }
        // Both texts are saved, so a corrected value is persisted as it is shown.
        SysConfig.Instance.DebugScanline = MinScanline.text + "/" + MaxScanline.text;
        SysConfig.Instance.RewriteConfig();
    }

    public void Debug_ChangeIndex(bool IsMax) {
        if (IsMax) {
            MaxIndexValue = int.Parse(MaxIndex.text);
            if (MaxIndexValue < MinIndexValue) {
                MaxIndexValue = MinIndexValue + 1;
                MaxIndex.text = MaxIndexValue.ToString();
            }
        }
        else {
            MinIndexValue = int.Parse(MinIndex.text);
            if (MaxIndexValue < MinIndexValue) {
                MinIndexValue = MaxIndexValue - 1;
                MinIndex.text = MinIndexValue.ToString();
            }
        }
        SysConfig.Instance.DebugIndex = MinIndex.text + "/" + MaxIndex.text;
        SysConfig.Instance.RewriteConfig();
    }

    public void Debug_ChangeScanlineSequence(bool IsMax) {
        if (IsMax) {
            MaxScanlineSequenceValue = int.Parse(MaxScanlineSequence.text);
            if (MaxScanlineSequenceValue < MinScanlineSequenceValue) {
                MaxScanlineSequenceValue = MinScanlineSequenceValue + 1;
                MaxScanlineSequence.text = MaxScanlineSequenceValue.ToString();
            }
        }
        else {
            MinScanlineSequenceValue = int.Parse(MinScanlineSequence.text);
            if (MaxScanlineSequenceValue < MinScanlineSequenceValue) {
                MinScanlineSequenceValue = MaxScanlineSequenceValue - 1;
                MinScanlineSequence.text = MinScanlineSequenceValue.ToString();
            }
        }
        SysConfig.Instance.DebugScanlineSequence = MinScanlineSequence.text + "/" + MaxScanlineSequence.text;
        SysConfig.Instance.RewriteConfig();
    }

    public void Debug_ChangeAxisDistance(bool IsMax) {
        if (IsMax) {
            MaxAxisDistanceValue = float.Parse(MaxAxisDistance.text);
            if (MaxAxisDistanceValue < MinAxisDistanceValue) {
                MaxAxisDistanceValue = MinAxisDistanceValue + 1;
                MaxAxisDistance.text = MaxAxisDistanceValue.ToString();
            }
        }
        else {
            MinAxisDistanceValue = float.Parse(MinAxisDistance.text);
            if (MaxAxisDistanceValue < MinAxisDistanceValue) {
                MinAxisDistanceValue = MaxAxisDistanceValue - 1;
                MinAxisDistance.text = MinAxisDistanceValue.ToString();
            }
        }
        SysConfig.Instance.DebugAxisDistance = MinAxisDistance.text + "/" + MaxAxisDistance.text;
        SysConfig.Instance.RewriteConfig();
    }

    public void Debug_SwitchDebugMode(GameObject DebugModeGameObject) {
        // Choosing the current view again does nothing.
        if (LastDebugModeGameObject == DebugModeGameObject) { return; }
        // Sibling index 3 is the normal view: replaying the selected colour and render items'
        // onValueChanged restores their settings, and UseUniversalValue makes every point visible.
        if (DebugModeGameObject.transform.GetSiblingIndex() == 3) {
            GlobalRef.Instance.ColorModeSelector.itemList[GlobalRef.Instance.ColorModeSelector.index].onValueChanged.Invoke();
            GlobalRef.Instance.RenderModeSelector.itemList[GlobalRef.Instance.RenderModeSelector.index].onValueChanged.Invoke();
            UseUniversalValue = true;
        } else {
            // Other views set shader mode 2.0 with the flag false and turn on range filtering;
            // RenderMode is the sibling index minus one, so index 1 gives 0.
            Global.Instance.Color_ChangeShaderMode(2.0f, false);
            UseUniversalValue = false;
            Global.Instance.RenderMode = DebugModeGameObject.transform.GetSiblingIndex() - 1;
        }
        DebugModeGameObject.SetActive(true);
        // LastDebugModeGameObject must be assigned before the first switch, since it is
        // deactivated here.
        LastDebugModeGameObject.SetActive(false);
        LastDebugModeGameObject = DebugModeGameObject;
    }

    public void Debug_ChangeUniversal(bool IsMax) {
        if (IsMax) {
            MaxUniversalValue = int.Parse(MaxUniversal.text);
            // Unlike the other ranges, equal values are corrected too: with min 100, entering 100
            // as max stores 101.
            if (MaxUniversalValue <= MinUniversalValue) {
                MaxUniversalValue = MinUniversalValue + 1;
                MaxUniversal.text = MaxUniversalValue.ToString();
            }
        }
        else {
            MinUniversalValue = int.Parse(MinUniversal.text);
            if (MaxUniversalValue <= MinUniversalValue) {
                MinUniversalValue = MaxUniversalValue - 1;
                MinUniversal.text = MinUniversalValue.ToString();
            }
        }
        
        SysConfig.Instance.DebugUniversal = MinUniversal.text + "/" + MaxUniversal.text;
        SysConfig.Instance.RewriteConfig();
    }

    /// <summary>
    /// While a debug view (not the normal one) is chosen, only points inside the scanline (scan_id),
    /// index (scan_idx) and axis-distance ranges are drawn; MeshesManager asks for each point.
    /// </summary>
    public bool IsPointShown(int scanline, int index, float distance)
    {
        // Every bound is inclusive.
        return UseUniversalValue
            || (scanline >= MinScanlineValue && scanline <= MaxScanlineValue
                && index >= MinIndexValue && index <= MaxIndexValue
                && distance >= MinAxisDistanceValue && distance <= MaxAxisDistanceValue);
    }
}
