/*
 * Drives the tutorial UI: it opens the homepage, calls WindowOut on the assigned panel managers,
 * and fades a keyboard-layout overlay in and out. InitializationTutorial first moves each panel's
 * first child to its second child's world position. It then runs every close step and hides the
 * overlay. All six panel fields and the canvas group must be assigned in the inspector.
 */
using DG.Tweening;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.UI;

public class TutorialsMessages : MonoBehaviour
{
    public FriendsPanelManager FunctionPanelTab;
    public FriendsPanelManager FunctionPanel_Configuration;
    public FriendsPanelManager FunctionPanel_LocalData;
    public FriendsPanelManager FunctionPanel_LiDAR;
    public FriendsPanelManager ExtraPanel_ConnectionDiagnostic;
    public FriendsPanelManager FunctionPanel_Color;

    public CanvasGroup KeyBoardLayout;

    public void InitializeStarterTutorial()
    {
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
        FunctionPanelTab.WindowOut();

        Debug.Log("InitializeStarterTutorial");
    }

    public void CloseConfiguration()
    {
        FunctionPanel_Configuration.WindowOut();
    }
    public void CloseLocalData()
    {
        FunctionPanel_LocalData.WindowOut();
    }
    public void CloseLiDAR()
    {
        FunctionPanel_LiDAR.WindowOut();
    }
    public void CloseConnectionDiagnostic()
    {
        ExtraPanel_ConnectionDiagnostic.WindowOut();
    }

    public void CloseColorsConfiguration()
    {
        FunctionPanel_Color.WindowOut();
    }

    public void ShowKeyboardLayout()
    {
        // DOFade animates alpha over 0.3 seconds while blocksRaycasts changes at once, so the
        // overlay catches clicks immediately on show.
        KeyBoardLayout.DOFade(1, 0.3f);
        KeyBoardLayout.blocksRaycasts = true;
    }

    public void HideKeyboardLayout()
    {
        // Raycasts stop at once on hide, so the still-fading overlay no longer blocks clicks on
        // the UI beneath it.
        KeyBoardLayout.DOFade(0, 0.3f);
        KeyBoardLayout.blocksRaycasts = false;
    }

    public void InitializationTutorial()
    {
        // Each panel needs at least two children; child 0 is snapped to child 1's position before
        // the panel is closed.
        FunctionPanel_Configuration.transform
            .GetChild(0)
            .position = FunctionPanel_Configuration.transform
            .GetChild(1)
            .transform.position;

        FunctionPanel_LocalData.transform
            .GetChild(0)
            .position = FunctionPanel_LocalData.transform
            .GetChild(1)
            .transform.position;

        FunctionPanel_LiDAR.transform
            .GetChild(0)
            .position = FunctionPanel_LiDAR.transform
            .GetChild(1)
            .transform.position;

        ExtraPanel_ConnectionDiagnostic.transform
            .GetChild(0)
            .position = ExtraPanel_ConnectionDiagnostic.transform
            .GetChild(1)
            .transform.position;
        
        FunctionPanel_Color.transform
            .GetChild(0)
            .position = FunctionPanel_Color.transform
            .GetChild(1)
            .transform.position;

        CloseConfiguration();
        CloseLocalData();
        CloseLiDAR();
        CloseConnectionDiagnostic();
        CloseColorsConfiguration();
        HideKeyboardLayout();
    }
}
