using UnityEngine;

/// <summary>
/// The canvas groups of the homepage panels and of the main panels, faded out together when the
/// UI is hidden.
/// </summary>
public class SubCanvasController : MonoBehaviour
{
    public static SubCanvasController Instance;

    public CanvasGroup HomepagePanelSubCanvasGroup;
    public CanvasGroup MainPanelSubCanvasGroup;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows (alpha 1) or hides (alpha 0) the homepage panels.
    /// </summary>
    public void SwitchAllHomepagePanelAlpha(bool visible)
    {
        if (HomepagePanelSubCanvasGroup != null)
        {
            HomepagePanelSubCanvasGroup.alpha = visible ? 1f : 0f;
        }
    }
}
