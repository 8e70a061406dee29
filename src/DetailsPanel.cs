/*
 * Drives the details panel: it shows and hides the panel through animator cross-fades and writes
 * timestamp, frame rate, frame index and point count into its text fields, with N/A for zero or
 * reset values. isOn mirrors the last animation requested, and LockPanel stops WindowOut from
 * hiding the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using UnityEngine.UI;

public class DetailsPanel : MonoBehaviour
{
    public TextMeshProUGUI TimeStampValue;
    public TextMeshProUGUI TimeDateValue;
    public TextMeshProUGUI FrameRateValue;
    public TextMeshProUGUI FrameIndexValue;
    public TextMeshProUGUI PointCountValue;

    public Animator DetailsPanelAnimator;

    private float Coefficient = 1.0f;

    public static DetailsPanel Instance;

    /// <summary>
    /// Tracks the last requested animation; the animator's own state is not read.
    /// </summary>
    private bool isOn;
    double tsStartRecord = 0;

    private bool LockPanel;

    private float FrameRate;
    int counter = 0;

    void Awake() 
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Update() {
    }

    public void AnimateWindow()
    {
        if (!isOn)
        {
            DetailsPanelAnimator.CrossFade("DetailsPanelShow", 0.1f);
            isOn = true;
        } else
        {
            DetailsPanelAnimator.CrossFade("DetailsPanelHide", 0.1f);
            isOn = false;
        }
    }

    public void WindowIn()
    {
        if (!isOn)
        {
            DetailsPanelAnimator.CrossFade("DetailsPanelShow", 0.1f);
            isOn = true;
        }
    }

    public void WindowOut()
    {
        if (isOn && LockPanel == false)
        {
            DetailsPanelAnimator.CrossFade("DetailsPanelHide", 0.1f);
            isOn = false;
        }
    }

    public void WindowLock()
    {
        // Each call flips the lock and announces the new state with texts in Chinese, English,
        // Korean and Japanese.
        LockPanel = !LockPanel;
        if (LockPanel == true)
        {
            Global.Instance.Notifications("细节信息", "细节信息面板锁定", "Details Info", "Details Info Locked", "세부 정보", "세부 정보 패널 잠금", "詳細情報", "詳細情報パネルロック", true);
        }
        else
        {
            Global.Instance.Notifications("细节信息", "细节信息面板解锁", "Details Info", "Details Info Unlocked", "세부 정보", "세부 정보 패널 잠금 해제", "詳細情報", "詳細情報パネルロック解除", true);
        }
    }

    public void ResetDetailsPanel()
    {
        // Clears tsStartRecord but leaves TimeStampValue; ResetDetails does the opposite for those
        // two.
        FrameRateValue.text = "N/A";
        FrameIndexValue.text = "N/A";
        PointCountValue.text = "N/A";
        tsStartRecord = 0;
    }

    public void UpdateTimestamp(double timestamp)
    {
        // The frame rate is refreshed on every call, even when the timestamp is zero.
        FrameRateValue.text = DataMonitor.Instance.Frequency_GeneralDataFrequency.ToString();
        if (timestamp != 0)
        {
            tsStartRecord = timestamp;
            TimeStampValue.text = timestamp.ToString("F2");
        } else
        {
            TimeStampValue.text = "N/A";
        }
    }

    IEnumerator AdjustCoefficient(double basicRate)
    {
        if (float.IsInfinity(Coefficient) || float.IsNaN(Coefficient))
        {
            Coefficient = 1.0f;
            Debug.Log("Coefficient IsInfinity || IsNaN");
        }
        float P = Coefficient;
        // Scales by powers of ten until basicRate*P lies in 1 to 100: basicRate 0.02 from P 1 goes
        // to 10, then 100, giving 2.
        while (basicRate * P < 1.0)
        {
            P *= 10;
        }
        while (basicRate * P > 100.0)
        {
            P /= 10;
        }
        Coefficient = P;
        yield return null;
    }

    string TimestampToDateString(double TimeStamp, bool IsSecond)
    {
        // Values below 604800, one week in seconds, give an empty string.
        if (TimeStamp < 604800)
        {
            return "";
        }
        // The epoch is converted to local time before adding, so the result reads as local time.
        DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
        DateTime dateTime = IsSecond ? start.AddSeconds(TimeStamp) : start.AddMilliseconds(TimeStamp);

        return dateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void UpdateFrameIndex(UInt64 Index)
    {
        // Index 0 shows N/A.
        if (Index > 0)
        {
            FrameIndexValue.text = Index.ToString();
        }
        else
        {
            FrameIndexValue.text = "N/A";
        }
        
    }

    public void UpdatePointCount(int Count)
    {
        if (Count > 0)
        {
            PointCountValue.text = Count.ToString();
        }
        else
        {
            PointCountValue.text = "N/A";
        }
    }

    public void ResetDetails()
    {
        FrameRateValue.text = "N/A";
        TimeStampValue.text = "N/A";
        FrameIndexValue.text = "N/A";
        PointCountValue.text = "N/A";        
    }
}
