using UnityEngine;

/// <summary>
/// Keeps which panels of the UI are open: the top panel (homepage or the main panels), the one
/// function panel shown in the function window, and the director and analysis panels. Other
/// scripts open panels through it and ask it before acting on a panel.
/// </summary>
public class PanelState : MonoBehaviour
{
    public static PanelState Instance;

    public enum TopPanels
    {
        Homepage,
        MainPanel
    }

    /// <summary>
    /// Function panels; OpenFunction takes the same names as strings.
    /// </summary>
    public enum FunctionPanels
    {
        Configuration,
        PointsSelector,
        Focus,
        Debug,
        Region
    }

    public enum DirectorEnum
    {
        Director
    }

    public enum AnalysisEnum
    {
        DataMonitor
    }

    /// <summary>
    /// The top panel shown; the program starts on the homepage.
    /// </summary>
    public TopPanels CurrentTopPanel = TopPanels.Homepage;
    /// <summary>
    /// Name of the function panel shown, "" when none is.
    /// </summary>
    public string CurrentFunctionPanel = "";
    public bool DirectorPanelOpened;
    public bool DataMonitorPanelOpened;

    private void Awake()
    {
        Instance = this;
    }

    public void OpenTopPanel(TopPanels panel)
    {
        CurrentTopPanel = panel;
    }

    public bool IsMenuOpened(TopPanels panel)
    {
        return CurrentTopPanel == panel;
    }

    public void OpenFunctionPanel(FunctionPanels panel)
    {
        OpenFunction(panel.ToString());
    }

    /// <summary>
    /// Opens the function panel of this name (e.g. "Net"); only one is open at a time.
    /// </summary>
    public void OpenFunction(string panelName)
    {
        CurrentFunctionPanel = panelName ?? "";
    }

    public bool IsPanelOpened(FunctionPanels panel)
    {
        return CurrentFunctionPanel == panel.ToString();
    }

    public bool IsPanelOpened(DirectorEnum panel)
    {
        return panel == DirectorEnum.Director && DirectorPanelOpened;
    }

    public bool IsPanelOpened(AnalysisEnum panel)
    {
        return panel == AnalysisEnum.DataMonitor && DataMonitorPanelOpened;
    }
}
