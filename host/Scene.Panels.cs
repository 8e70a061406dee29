// Scene data for the language switch, the debug panel, the banner, the tutorials and the UI-path probe:
// the language selector's items and the text groups the scene registers (their strings are the groups'
// own defaults; the translation tables of the real scene are not here), the debug range fields and view
// buttons, the banner's input, slider and colour selector, and the tutorial the starter button loads.
using Exoa.TutorialEngine;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>The tutorial the scene's tutorial button starts (the name MetaviewStarter loads).</summary>
    public const string StarterTutorial = "MV_UltraSimple";

    static partial void ScenePanels()
    {
        // --- Language: the selector's items switch to their language; the "next language" button
        // moves the selector on. The selector's label is its child "Text".
        MultiLanguage ml = Get<MultiLanguage>();
        HorizontalSelector languages = ml.LanguageSelector;
        Transform label = Child("Text", languages.transform);
        languages.label = label.gameObject.AddComponent<TextMeshProUGUI>();
        for (int i = 0; i < languages.itemList.Count; i++)
        {
            int index = i;
            languages.itemList[i].onValueChanged.AddListener(() => ml.SwitchLanguage(index));
        }
        ml.NextLanguage.onClick.AddListener(languages.ForwardClick);
        ml.ShiftCanvas = Objects["ShiftCanvas"].AddComponent<EditorDemoPositionFix>();

        // Registered text groups: the language selector's titles, a main-menu button and a title.
        MultiLanguage.HorizontalSelectorGroup selectorGroup = new MultiLanguage.HorizontalSelectorGroup { HorizontalSelector = languages };
        for (int i = 0; i < languages.itemList.Count; i++)
        {
            selectorGroup.languages.Add(new MultiLanguage.Languages());
        }
        ml.HorizontalSelectors.Add(selectorGroup);
        Transform menu = Child("MainMenu", Objects["ShiftCanvas"].transform);
        Children(menu, 1, "MainButton", typeof(RectTransform), typeof(MainButton));
        ml.MainButtons.Add(new MultiLanguage.MainButtonGroup { MainButton = menu.GetChild(0).GetComponent<MainButton>() });
        Children(menu, 2, "Title", typeof(RectTransform), typeof(TextMeshProUGUI));
        ml.TextMeshProUGUIs.Add(new MultiLanguage.TextMeshProUGUIGroup
        {
            TextMeshProUGUI = new System.Collections.Generic.List<TextMeshProUGUI> { menu.GetChild(1).GetComponent<TextMeshProUGUI>() },
        });

        // --- Debug panel: each range field saves its range when the user leaves it; one button per
        // debug view marks its view (sibling 3 is the normal view, marked at start).
        DebugMode debug = Get<DebugMode>();
        void SaveOnLeave(TMP_InputField field, System.Action<bool> change, bool isMax)
        {
            field.onEndEdit.AddListener(_ => change(isMax));
        }
        SaveOnLeave(debug.MinScanline, debug.Debug_ChangeScanline, false);
        SaveOnLeave(debug.MaxScanline, debug.Debug_ChangeScanline, true);
        SaveOnLeave(debug.MinIndex, debug.Debug_ChangeIndex, false);
        SaveOnLeave(debug.MaxIndex, debug.Debug_ChangeIndex, true);
        SaveOnLeave(debug.MinScanlineSequence, debug.Debug_ChangeScanlineSequence, false);
        SaveOnLeave(debug.MaxScanlineSequence, debug.Debug_ChangeScanlineSequence, true);
        SaveOnLeave(debug.MinAxisDistance, debug.Debug_ChangeAxisDistance, false);
        SaveOnLeave(debug.MaxAxisDistance, debug.Debug_ChangeAxisDistance, true);
        SaveOnLeave(debug.MinUniversal, debug.Debug_ChangeUniversal, false);
        SaveOnLeave(debug.MaxUniversal, debug.Debug_ChangeUniversal, true);
        Transform marks = Child("DebugViews", debug.transform);
        Transform buttons = Child("DebugViewButtons", debug.transform);
        Children(marks, 12, "DebugView");
        Children(buttons, 12, "DebugViewButton", typeof(Button));
        for (int i = 0; i < 12; i++)
        {
            GameObject mark = marks.GetChild(i).gameObject;
            mark.SetActive(i == 3);
            buttons.GetChild(i).GetComponent<Button>().onClick.AddListener(() => debug.Debug_SwitchDebugMode(mark));
        }
        debug.LastDebugModeGameObject = marks.GetChild(3).gameObject;

        // --- Banner: the text field, the size slider and the colour selector (one colour per item).
        BannerController banner = Get<BannerController>();
        TMP_InputField bannerInput = Child("BannerInput", banner.transform).gameObject.AddComponent<TMP_InputField>();
        bannerInput.onValueChanged.AddListener(_ => banner.ChangeBannerText(bannerInput));
        Slider bannerSize = Child("BannerSize", banner.transform).gameObject.AddComponent<Slider>();
        bannerSize.minValue = 10;
        bannerSize.maxValue = 100;
        bannerSize.onValueChanged.AddListener(_ => banner.ChangeBannerSize(bannerSize));
        HorizontalSelector bannerColor = Child("BannerColor", banner.transform).gameObject.AddComponent<HorizontalSelector>();
        banner.colors.AddRange(new[] { Color.white, Color.red, Color.green, Color.blue });
        Items(bannerColor, banner.colors.Count, _ => banner.ChangeBannerColor(bannerColor));

        // --- Tutorials: the starter tutorial's steps run the tutorial messages' handlers; its button
        // starts it. Each function panel has its window (child 0) and the window's home (child 1).
        MetaviewTutorials tutorials = Get<MetaviewTutorials>();
        TutorialsMessages messages = Get<TutorialsMessages>();
        TutorialLoader loader = tutorials.gameObject.AddComponent<TutorialLoader>();
        TutorialData starter = new TutorialData { name = StarterTutorial };
        foreach (UnityEngine.Events.UnityAction step in new UnityEngine.Events.UnityAction[]
        {
            messages.InitializeStarterTutorial, messages.ShowKeyboardLayout,
            messages.HideKeyboardLayout, messages.InitializationTutorial,
        })
        {
            TutorialStep s = new TutorialStep();
            s.onStepStart.AddListener(step);
            starter.steps.Add(s);
        }
        loader.tutorials.Add(starter);
        Button start = Child("TutorialButton", tutorials.transform).gameObject.AddComponent<Button>();
        start.onClick.AddListener(() => tutorials.StartTutorial(StarterTutorial));
        foreach (FriendsPanelManager panel in new[] { messages.FunctionPanel_Configuration, messages.FunctionPanel_LocalData,
            messages.FunctionPanel_LiDAR, messages.ExtraPanel_ConnectionDiagnostic, messages.FunctionPanel_Color })
        {
            Children(panel.transform, 2, "Window");
        }
        messages.KeyBoardLayout.alpha = 0f;
    }
}
