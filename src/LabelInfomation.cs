using UnityEngine;

/// <summary>
/// The label settings' preview: which text direction and which text length is shown.
/// </summary>
public class LabelInfomation : MonoBehaviour
{
    public static LabelInfomation Instance;

    /// <summary>
    /// Shown while labels are not aligned forward.
    /// </summary>
    public GameObject TextDirectionA;
    /// <summary>
    /// Shown while labels are aligned forward.
    /// </summary>
    public GameObject TextDirectionB;
    /// <summary>
    /// Shown while the 64-character text length is on.
    /// </summary>
    public GameObject TextLength64;
    /// <summary>
    /// Shown while the 64-character text length is off.
    /// </summary>
    public GameObject TextLength128;

    private void Awake()
    {
        Instance = this;
    }
}
