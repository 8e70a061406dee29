// Language switch (J10), debug panel (J18), banner (J20), tutorials (J21) and the UI-path probe (J22),
// driven through the host's scene as a user would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Exoa.TutorialEngine;
using Michsky.UI.Shift;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PanelsTests
{
    /// <summary>
    /// Casts an index to the language enum; the tests pair 0 with Chinese, 1 English, 2 Japanese
    /// and 3 Korean.
    /// </summary>
    static MultiLanguage.PresetLanguage Lang(int i) => (MultiLanguage.PresetLanguage)i;

    /// <summary>
    /// Returns the text after "name=" on the first line of the settings file that starts with it,
    /// and throws if no line does.
    /// </summary>
    static string Setting(string name) =>
        File.ReadAllLines(Scene.SettingsPath).First(l => l.StartsWith(name + "=")).Substring(name.Length + 1);

    /// <summary>The scene's registered title text, and the group's text for the language shown.</summary>
    static string Title() => MultiLanguage.Instance.TextMeshProUGUIs[0].TextMeshProUGUI[0].text;

    /// <summary>
    /// Expected titles indexed in the same order as Lang.
    /// </summary>
    static string Expected(int language) =>
        new[] { "CHN", "ENG", "JAP", "KOR" }[language];

    /// <summary>
    /// Holds the key for one frame and releases it for one frame, so the scene reads one press.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Scene.Frames(1);
        Input.SetKey(key, false);
        Scene.Frames(1);
    }

    static void LeftClick()
    {
        Input.SetMouseButton(0, true);
        Scene.Frames(1);
        Input.SetMouseButton(0, false);
        Scene.Frames(1);
    }

    [Fact]
    public void EachLanguageIsShownSavedAndRestored()
    {
        // The scene starts with settings lines given as key=value: standalone, English, and not a
        // first start.
        Scene.Start(false, "IsStandalone=1", "Language=1", "FirstTimeStartUp=0");
        // Collects the render-mode legend after each switch; four distinct texts at the end show
        // that it changed every time.
        HashSet<string> legends = new HashSet<string> { GlobalRef.Instance.RenderModeInfo.text };
        Assert.Equal(Expected(1), Title());
        // Forward clicks from English go 2, 3, then wrap to 0 and back to 1.
        foreach (int language in new[] { 2, 3, 0, 1 })
        {
            MultiLanguage.Instance.LanguageSelector.ForwardClick();
            Assert.Equal(Lang(language), MultiLanguage.Instance.CurrentLanguage);
            Assert.Equal(Expected(language), Title());
            Assert.Equal(Expected(language), MultiLanguage.Instance.LanguageSelector.itemList[language].itemTitle);
            legends.Add(GlobalRef.Instance.RenderModeInfo.text);
            // Each switch writes the settings file at once, before any restart.
            Assert.Equal(language.ToString(), Setting("Language"));

            // After the restart the language, the selector index and the title must all come back.
            Scene.Restart();
            Assert.Equal(Lang(language), MultiLanguage.Instance.CurrentLanguage);
            Assert.Equal(language, MultiLanguage.Instance.LanguageSelector.index);
            Assert.Equal(Expected(language), Title());
        }
        // The render-mode legend (a text another component owns) followed every switch.
        Assert.Equal(4, legends.Count);

        // The "next language" loop goes on from English to Japanese.
        MultiLanguage.Instance.LanguageLoop();
        Scene.Frames(40);
        Assert.Equal(MultiLanguage.PresetLanguage.Japanese, MultiLanguage.Instance.CurrentLanguage);
        // The loop's choice is also written to the settings file.
        Assert.Equal("2", Setting("Language"));
    }

    [Fact]
    public void DropdownGroupsWithoutTheirDropdownLeaveTheOthersSwitching()
    {
        Scene.Start(false, "IsStandalone=1", "Language=1", "FirstTimeStartUp=0");
        // The added groups have no dropdown; a forward click must still switch the language and
        // the title.
        MultiLanguage.Instance.DropdownMultiSelects.Add(new MultiLanguage.DropdownMultiSelectGroup());
        MultiLanguage.Instance.CustomDropdowns.Add(new MultiLanguage.CustomDropdownGroup());
        MultiLanguage.Instance.LanguageSelector.ForwardClick();
        Assert.Equal(MultiLanguage.PresetLanguage.Japanese, MultiLanguage.Instance.CurrentLanguage);
        Assert.Equal(Expected(2), Title());
    }

    [Fact]
    public void ToggleWithoutSettingsFileIsKeptInPlayerPrefs()
    {
        // With IsStandalone=0 the settings file keeps "1" after switching to Chinese, and the
        // restart still shows Chinese, so the choice is kept in PlayerPrefs.
        Scene.Start(false, "IsStandalone=0", "Language=1", "FirstTimeStartUp=0");
        Assert.Equal(MultiLanguage.PresetLanguage.English, MultiLanguage.Instance.CurrentLanguage);
        MultiLanguage.Instance.SwitchLanguage();
        Assert.Equal(MultiLanguage.PresetLanguage.Chinese, MultiLanguage.Instance.CurrentLanguage);
        Assert.Equal(Expected(0), Title());
        Assert.Equal("创建新的电子围栏!", ElectronicFenceGenerator.Instance.UI_ReNameElectronicFence.text);
        Assert.Equal("1", Setting("Language"));

        Scene.Restart();
        Assert.Equal(MultiLanguage.PresetLanguage.Chinese, MultiLanguage.Instance.CurrentLanguage);
        Assert.Equal(Expected(0), Title());
    }

    [Fact]
    public void FirstStartFollowsTheSystemLanguageOnce()
    {
        // The thread's UI culture is saved and restored in finally, so tests that follow see the
        // original.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
            // On a first start the system culture ko-KR wins over the saved English, and 3 is
            // written back.
            Scene.Start(false, "IsStandalone=1", "Language=1", "FirstTimeStartUp=1");
            Assert.Equal(MultiLanguage.PresetLanguage.Korean, MultiLanguage.Instance.CurrentLanguage);
            Assert.Equal(Expected(3), Title());
            Assert.Equal("3", Setting("Language"));

            // The user's later choice wins over the system language on the next start.
            MultiLanguage.Instance.LanguageSelector.PreviousClick();
            Assert.Equal(MultiLanguage.PresetLanguage.Japanese, MultiLanguage.Instance.CurrentLanguage);
            Scene.Restart();
            Assert.Equal(MultiLanguage.PresetLanguage.Japanese, MultiLanguage.Instance.CurrentLanguage);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    /// <summary>
    /// Feeds one built frame to LoadMeshFromWSWithTopic on topic 0 and returns how many indices the
    /// mesh draws, mapping each index back to its scan line through extra.
    /// </summary>
    static int DrawnScanlines(out int[] scanlines)
    {
        // One frame of 40 points, 10 m ahead, on scanlines 0..39 (channel, scan_id, scan_idx, roi per point).
        const int n = 40;
        byte[] xyzr = new byte[n * 16];
        int[] extra = new int[n * 4];
        for (int i = 0; i < n; i++)
        {
            // 16 bytes per point: x 10, y 0.1·i, z 0 and a fourth value of 10.
            Buffer.BlockCopy(new[] { 10f, i * 0.1f, 0f, 10f }, 0, xyzr, i * 16, 16);
            extra[i * 4 + 1] = i;
        }
        PointCloud.Instance.LoadMeshFromWSWithTopic(xyzr, xyzr.Length, extra, extra.Length, 0, 0, 1, new int[n], true, null, 1);
        int[] indices = MeshesManager.Instance.GetMesh(0, 0).GetIndices(0);
        // An index names a point, so extra[i·4 + 1] is that point's scan line.
        scanlines = indices.Select(i => extra[i * 4 + 1]).ToArray();
        return indices.Length;
    }

    static void ChooseDebugView(int sibling)
    {
        // The view is picked by sibling index under DebugViewButtons; the test shows 5 as the
        // scanline view (render mode 4) and 3 as the normal view.
        SceneBuilder.Objects["DebugMode"].transform.Find("DebugViewButtons").GetChild(sibling).GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void DebugUnlockScanlineRangeLimitsDrawnPointsAndIsRestored()
    {
        // An empty DebugScanline value means no saved range is loaded.
        Scene.Start(false, "IsStandalone=1", "DebugScanline=");
        DebugMode debug = DebugMode.Instance;
        // Four backquote presses leave the debug button hidden, and the fifth shows it, opens the
        // debug panel and posts a DEBUG MODE notification.
        for (int i = 0; i < 4; i++)
        {
            Press(KeyCode.BackQuote);
        }
        Assert.False(debug.DEBUGButton.activeSelf);
        Press(KeyCode.BackQuote);
        Assert.True(debug.DEBUGButton.activeSelf);
        Assert.True(PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Debug));
        Assert.Equal("DEBUG MODE", GlobalRef.Instance.UniversalNotification.History.Last().title);

        Scene.Type(debug.MinScanline, "10");
        Scene.Type(debug.MaxScanline, "20");
        // The range is saved as "min/max".
        Assert.Equal("10/20", Setting("DebugScanline"));
        // The normal view ignores the range and draws all 40 points.
        Assert.Equal(40, DrawnScanlines(out _));

        // The scanline view (render mode 4) draws only the points of the chosen scanlines.
        ChooseDebugView(5);
        Assert.Equal(4, Global.Instance.RenderMode);
        Assert.Equal(11, DrawnScanlines(out int[] shown));
        Assert.All(shown, s => Assert.InRange(s, 10, 20));

        // Back in the normal view every point is drawn.
        ChooseDebugView(3);
        Assert.Equal(40, DrawnScanlines(out _));

        Scene.Restart();
        // After the restart the scene runs 70 frames before the fields are read and the range is
        // checked again.
        Scene.Frames(70);
        Assert.Equal("10", DebugMode.Instance.MinScanline.text);
        Assert.Equal("20", DebugMode.Instance.MaxScanline.text);
        ChooseDebugView(5);
        Assert.Equal(11, DrawnScanlines(out _));
    }

    [Fact]
    public void DebugRangeEndsThatCrossAreClamped()
    {
        Scene.Start(false, "IsStandalone=1", "DebugScanline=", "DebugIndex=", "DebugUniversal=");
        Scene.Frames(70);
        DebugMode debug = DebugMode.Instance;

        Scene.Type(debug.MinScanline, "50");
        // The minimum is clamped to 39, the last of the 40 scan lines, and the saved maximum
        // becomes 40, so the range is not empty.
        Assert.Equal("39", debug.MinScanline.text);
        Assert.Equal("39/40", Setting("DebugScanline"));

        Scene.Type(debug.MaxIndex, "-5");
        // A negative maximum index becomes 1, one above the minimum 0, and "0/1" is saved.
        Assert.Equal("1", debug.MaxIndex.text);
        Assert.Equal("0/1", Setting("DebugIndex"));

        // The universal range may not be empty either.
        Scene.Type(debug.MaxUniversal, "0");
        Assert.Equal("0/1", Setting("DebugUniversal"));
    }

    [Fact]
    public void BannerTakesTextSizeAndColour()
    {
        Scene.Start();
        Transform panel = SceneBuilder.Objects["BannerController"].transform;
        BannerController banner = panel.GetComponent<BannerController>();
        panel.Find("BannerInput").GetComponent<TMPro.TMP_InputField>().text = "Welcome";
        panel.Find("BannerSize").GetComponent<Slider>().value = 48;
        // One forward click on the colour selector gives red.
        panel.Find("BannerColor").GetComponent<HorizontalSelector>().ForwardClick();
        Assert.Equal("Welcome", banner.BannerText.text);
        Assert.Equal(48f, banner.BannerText.fontSize);
        Assert.Equal(Color.red, banner.BannerText.color);
    }

    [Fact]
    public void TutorialRunsToItsEndOrIsSkipped()
    {
        Scene.Start();
        GameObject prompt = LidarController.Instance.ConnectionFirst;
        TutorialsMessages messages = SceneBuilder.Objects["TutorialsMessages"].GetComponent<TutorialsMessages>();
        Button start = SceneBuilder.Objects["MetaviewTutorials"].transform.Find("TutorialButton").GetComponent<Button>();
        Transform window = messages.FunctionPanel_LiDAR.transform.GetChild(0);
        // The window is moved away so the later position check shows that the tutorial put it back
        // at child 1's position.
        window.position = new Vector3(300, 0, 0);
        messages.FunctionPanelTab.WindowIn();
        messages.FunctionPanel_LiDAR.WindowIn();
        Assert.True(prompt.activeSelf);

        // Starting the tutorial hides the connection prompt and closes the function tab.
        start.onClick.Invoke();
        Assert.True(TutorialController.IsRunning);
        Assert.False(prompt.activeSelf);
        Assert.False(messages.FunctionPanelTab.isOn);
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.MainPanel);

        // After the first step the keyboard layout is fully shown and blocks raycasts; two steps
        // later it is hidden, the window is back, and the LiDAR panel is closed.
        TutorialController.Next();
        Scene.Frames(30);
        Assert.Equal(1f, messages.KeyBoardLayout.alpha);
        Assert.True(messages.KeyBoardLayout.blocksRaycasts);
        TutorialController.Next();
        TutorialController.Next();
        Scene.Frames(30);
        Assert.Equal(0f, messages.KeyBoardLayout.alpha);
        Assert.Equal(messages.FunctionPanel_LiDAR.transform.GetChild(1).position, window.position);
        Assert.False(messages.FunctionPanel_LiDAR.isOn);
        // The fourth Next ends the tutorial, which returns to the homepage and shows the prompt
        // again.
        TutorialController.Next();

        Assert.False(TutorialController.IsRunning);
        Assert.Equal(PanelState.TopPanels.Homepage, PanelState.Instance.CurrentTopPanel);
        Assert.True(prompt.activeSelf);

        // Started again and skipped at once.
        start.onClick.Invoke();
        Assert.False(prompt.activeSelf);
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.MainPanel);
        // Skip returns true while a tutorial runs and leaves the same end state as finishing it.
        Assert.True(TutorialController.Skip());
        Assert.Equal(PanelState.TopPanels.Homepage, PanelState.Instance.CurrentTopPanel);
        Assert.True(prompt.activeSelf);
    }

    [Fact]
    public void UIPathIsLoggedOnlyAfterTheAdminCommand()
    {
        Scene.Start();
        // The pointer is placed over the record button, whose path is logged as
        // "LidarController/RecordButton".
        EventSystem.SetObjectsUnderPointer(LidarController.Instance.RecordButton.gameObject);
        const string path = "LidarController/RecordButton";

        LeftClick();
        // Before the admin command a click logs nothing; after it, the same click logs the path.
        Assert.DoesNotContain(CommandTerminal.Terminal.Buffer.Logs, l => l.message == path);

        CommandTerminal.Terminal.SubmitLine("Admin_GetUIHierarchy");
        LeftClick();
        Assert.Contains(CommandTerminal.Terminal.Buffer.Logs, l => l.message == path);
    }
}
