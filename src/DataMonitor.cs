using UnityEngine;

/// <summary>
/// Data-flow counters of the live and local sources (the DataMonitor panel). The Overall_*
/// counters only grow; the Frequency_* and Dynamic_* counters count the current second and are
/// cleared once per second of game time (the frame count first goes to
/// Frequency_GeneralDataFrequency). Counters are bumped
/// from the SDK callback and the parse task too, so they are plain fields.
/// </summary>
public class DataMonitor : MonoBehaviour
{
    public static DataMonitor Instance;

    /// <summary>Bytes of packets received from the SDK.</summary>
    public int Overall_FrameReceived;
    /// <summary>Bytes of packets that made finished frames.</summary>
    public int Overall_FrameProcessed;
    /// <summary>Bytes of packets that made finished frames in the current second.</summary>
    public int Dynamic_FrameProcessedFlow;
    /// <summary>Frames of the dynamic (point) data in the current second.</summary>
    public int Frequency_DynamicData;
    /// <summary>Frames of all data in the current second.</summary>
    public int Frequency_GeneralData;
    /// <summary>Frames with boxes drawn (Apollo records).</summary>
    public int AI_FrameProcessedCount;

    /// <summary>Frames per second of all data, over the last full second.</summary>
    public int Frequency_GeneralDataFrequency;

    private float secondTimer;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Update()
    {
        secondTimer += Time.deltaTime;
        if (secondTimer >= 1f)
        {
            secondTimer -= 1f;
            if (secondTimer >= 1f)
            {
                secondTimer = 0f;
            }
            Frequency_GeneralDataFrequency = Frequency_GeneralData;
            Frequency_GeneralData = 0;
            Frequency_DynamicData = 0;
            Dynamic_FrameProcessedFlow = 0;
        }
    }
}
