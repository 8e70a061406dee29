/*
 * Keeps the translatable UI strings of the scene in serialized groups. Each group pairs a set of
 * Chinese, English, Japanese and Korean texts with the UI components that show them, and writes
 * the text for the current language into those components. A language change arrives either
 * through the SwitchLanguage overloads at runtime, which also persist the choice to SysConfig or
 * PlayerPrefs, or through an Inspector edit of CurrentLanguage, which Update picks up in edit mode
 * via RefreshLanguage. Both paths end in UpdateLanguage, which calls each group's UpdateUI, and
 * each group resolves its string through the static MatchText and the shared Instance. Start
 * restores the saved or system language once in play mode. The context-menu methods are editor
 * tools that search, clean, export or collect the distinct characters of all stored texts.
 */
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//注意 预设文本创建时确保文本末尾不能带有空格（开始方便）

//编辑模式下执行的脚本
[ExecuteAlways]
public class MultiLanguage: MonoBehaviour
{
    /// <summary>
    /// Shared instance read by MatchText and by the dropdown groups through CurrentLanguage. Awake
    /// sets it only when it is null, so the first component to wake keeps it. Update also sets it
    /// in edit mode whenever it is null.
    /// </summary>
    public static MultiLanguage Instance;
    //预设文本类型
    public enum PresetLanguage
    {
        /// <summary>
        /// The declared order gives the numbers used by Start, SwitchLanguage(int),
        /// SysConfig.Language and PlayerPrefs: 0 Chinese, 1 English, 2 Japanese, 3 Korean.
        /// Reordering these values would change what every stored number means.
        /// </summary>
        Chinese,    //中文
        English,    //英文
        Japanese,   //日文
        Korean      //韩文
    }
    /// <summary>
    /// Language that MatchText resolves against. An Inspector change in edit mode is applied by
    /// RefreshLanguage on the next Update. At runtime the SwitchLanguage overloads set it and then
    /// push the texts themselves.
    /// </summary>
    public PresetLanguage CurrentLanguage;
    /// <summary>
    /// Last language pushed by RefreshLanguage, compared each edit-mode frame so UpdateLanguage
    /// runs only when CurrentLanguage has changed. It is private and not serialized, so it starts
    /// at Chinese, the enum's first value.
    /// </summary>
    private PresetLanguage LanguageRecord;

    /// <summary>
    /// Search term for FindThisText, matched as an ordinal, case-sensitive substring against group
    /// tags and language texts.
    /// </summary>
    public string FindThis;
    /// <summary>
    /// LanguageLoop fires this button's click listeners instead of changing CurrentLanguage itself.
    /// </summary>
    public Button NextLanguage; //切换按钮
    /// <summary>
    /// Start writes the resolved language number into this selector's index and defaultIndex. Its
    /// items must therefore follow the 0 to 3 order of PresetLanguage.
    /// </summary>
    public HorizontalSelector LanguageSelector;
    /// <summary>
    /// UIFix is called on this object after a change through RefreshLanguage or
    /// SwitchLanguage(int), and half a second after LanguageLoop.
    /// </summary>
    public EditorDemoPositionFix ShiftCanvas;

    /// <summary>
    /// Character set that RestoreFontText grows with characters from CheckTexts that it lacks. The
    /// Japanese and Korean fields below are grown the same way by RestoreFontText_JAP and
    /// RestoreFontText_KOR.
    /// </summary>
    [TextArea]
    [Header("Font CHN")]
    public string CurrentFontText = "";
    [TextArea]
    [Header("Font JAP")]
    public string CurrentFontText_Jap = "";
    [TextArea]
    [Header("Font KOR")]
    public string CurrentFontText_Kor = "";

    /// <summary>
    /// 储存不同语言的类
    /// </summary>
    [Serializable]
    public class Languages
    {
        /// <summary>
        /// The defaults are non-empty codes, so a newly created entry passes the all-four-present
        /// check in MatchText. Until real text is entered, the entry shows its code, for example
        /// ENG in English.
        /// </summary>
        public string Chinese = "CHN";
        public string English = "ENG";
        public string Japanese = "JAP";  //日文
        public string Korean = "KOR";   //韩文
    }

    #region Groups
    /// <summary>
    /// The group classes share one pattern. UID is filled from the component's GameObject name the
    /// first time UpdateUI finds it empty, and it is the tag that the Add methods and FindThisText
    /// look up. Most groups take their text from MatchText; the two dropdown groups choose between
    /// Chinese and English directly.
    /// </summary>
    [Serializable]
    public class PieChartGroup
    {
        public string UID = "";
        /// <summary>
        /// Entry i supplies the name of chart slice i. The list needs at least as many entries as
        /// chartData has slices; extra entries are ignored.
        /// </summary>
        public List<MultiLanguage.Languages> languages;
        public PieChart PieChart;

        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (PieChart != null)
                    UID = PieChart.name;
            if (PieChart != null)
            {
                // When any of the four texts for a slice is missing, MatchText returns an empty
                // string and the slice name becomes empty. UpdateIndicators and SetData are called
                // with the renamed chartData.
                for (int i = 0; i < PieChart.chartData.Count; i++)
                {
                    PieChart.chartData[i].name = MultiLanguage.MatchText(languages[i]);
                    PieChart.UpdateIndicators();
                    PieChart.SetData(PieChart.chartData);
                }
            }
        }
    }
    [Serializable]
    public class ModalWindowManagerGroup
    {
        public string UID = "";
        public MultiLanguage.Languages TitleText = new();                  //Title
        public MultiLanguage.Languages DescriptionText = new();            //Description
        public ModalWindowManager ModalWindowManager;

        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (ModalWindowManager != null)
                    UID = ModalWindowManager.name;
            if (ModalWindowManager != null)
            {
                // The title goes both to the displayed text object and to titleText. It is written
                // even when MatchText returns an empty string, which blanks the title.
                ModalWindowManager.windowTitle.text = ModalWindowManager.titleText = MultiLanguage.MatchText(TitleText);

                //仅当能够匹配 Description 文本才进行赋值
                string newDescription = MultiLanguage.MatchText(DescriptionText);
                // An empty result, caused by any of the four description texts being null or
                // empty, keeps the description the window already has instead of blanking it.
                if (!string.IsNullOrEmpty(newDescription))
                {
                    ModalWindowManager.windowDescription.text = ModalWindowManager.descriptionText = newDescription;
                }
            }
        }
    }
    [Serializable]
    public class SettingsButtonGroup
    {
        public string UID = "";
        public MultiLanguage.Languages TitleText = new();                  //Title
        public MultiLanguage.Languages DescriptionText = new();            //Description
        public SettingsButton SettingsButton = new();
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (SettingsButton != null)
                    UID = SettingsButton.name;
            if (SettingsButton != null)
            {
                // One chained assignment gives the same string to title, buttonTitle and the
                // buttonTitleObj text, so the three stay in step.
                SettingsButton.title = SettingsButton.buttonTitle = SettingsButton.buttonTitleObj.text = MultiLanguage.MatchText(TitleText);
                // The description is written only to the description field, not to a text object.
                // An incomplete description set writes an empty string.
                SettingsButton.description = MultiLanguage.MatchText(DescriptionText);
            }
        }
    }
    [Serializable]
    public class MainButtonGroup
    {
        public string UID = "";
        public MultiLanguage.Languages languages = new();                  //Title
        public MainButton MainButton;
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (MainButton != null)
                    UID = MainButton.name;
            if (MainButton != null)
            {
                // One chained assignment gives the same string to buttonText and to the normal,
                // highlighted and pressed text objects, so every visual state shows the same
                // label.
                MainButton.buttonText = MainButton.pressedText.text = MainButton.highlightedText.text = MainButton.normalText.text = MultiLanguage.MatchText(languages);
            }
        }
    }
    [Serializable]
    public class MainPanelButtonGroup
    {
        public string UID = "";
        public MultiLanguage.Languages languages = new();                   //Title
        public MainPanelButton MainPanelButton = new();
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (MainPanelButton != null)
                    UID = MainPanelButton.name;
            if (MainPanelButton != null)
            {
                // Same chained assignment as MainButtonGroup, applied to the main panel button's
                // text field and its three state text objects.
                MainPanelButton.buttonText = MainPanelButton.pressedText.text = MainPanelButton.highlightedText.text = MainPanelButton.normalText.text = MultiLanguage.MatchText(languages);
            }
        }
    }
    [Serializable]
    public class ShortcutButtonGroup
    {
        public string UID = "";
        public MultiLanguage.Languages languages;
        public ShortcutButton ShortcutButton;

        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (ShortcutButton != null)
                    UID = ShortcutButton.name;
            if (ShortcutButton != null)
            {
                // The text is stored in buttonText first. ShortcutButton.UpdateUI is called
                // afterwards, so that call sees the new text.
                ShortcutButton.buttonText = MultiLanguage.MatchText(languages);
                ShortcutButton.UpdateUI();
            }
        }
    }
    [Serializable]
    public class HorizontalSelectorGroup
    {
        public string UID = "";
        /// <summary>
        /// Entry i names item i of the selector's itemList. The list may be shorter than itemList,
        /// but it cannot be longer, because index i is used directly on itemList.
        /// </summary>
        public List<MultiLanguage.Languages> languages = new();
        public HorizontalSelector HorizontalSelector = new();
        public void UpdateUI()
        {
            if (string.IsNullOrEmpty(UID))
                if (HorizontalSelector != null)
                    UID = HorizontalSelector.name;
            if (HorizontalSelector != null)
            {
                for (int i = 0; i < languages.Count; i++)
                {
                    HorizontalSelector.itemList[i].itemTitle = MultiLanguage.MatchText(languages[i]);
                }
                // The visible label is refreshed from the item at the selector's current index
                // through a child named Text. That child must exist and carry a TextMeshProUGUI
                // component, otherwise this line throws.
                HorizontalSelector.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = HorizontalSelector.itemList[HorizontalSelector.index].itemTitle;
            }
        }
    }
    [Serializable]
    public class DropdownMultiSelectGroup
    {
        public string UID = "";
        /// <summary>
        /// A single Chinese and English pair for the whole dropdown. Each item name is searched for
        /// one language's text, and that text is swapped for the other language's text.
        /// </summary>
        public MultiLanguage.Languages languages = new();
        public DropdownMultiSelect DropdownMultiSelect;

        public void UpdateUI()
        {
            if (DropdownMultiSelect == null)
                return;
            for (int i = 0; i < DropdownMultiSelect.dropdownItems.Count; i++)
            {
                if (string.IsNullOrEmpty(UID))
                    if (DropdownMultiSelect != null)
                        UID = DropdownMultiSelect.name;
                if (DropdownMultiSelect != null)
                {
                    // Only Chinese and English are handled. Any other current language counts as
                    // not Chinese, so the Chinese text is swapped for the English one. Example
                    // with Chinese "Zh" and English "En": item "Zh 1" becomes "En 1" after leaving
                    // Chinese, and goes back to "Zh 1" on return.
                    bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
                    // String.Replace throws on a null or empty old value, so the text being
                    // replaced must be non-empty. Trailing spaces take part in the substring
                    // match.
                    string previousText = isChinese ? languages.English : languages.Chinese;
                    string newText = isChinese ? languages.Chinese : languages.English;
                    DropdownMultiSelect.dropdownItems[i].itemName = DropdownMultiSelect.dropdownItems[i].itemName.Replace(previousText, newText);
                }
            }
        }
    }
    [Serializable]
    public class CustomDropdownGroup
    {
        public string UID = "";
        /// <summary>
        /// Entry i gives the name of dropdown item i, in Chinese when Chinese is current and in
        /// English for every other language. The list needs an entry for each item.
        /// </summary>
        public List<MultiLanguage.Languages> languages = new();
        public CustomDropdown CustomDropdown;
        public void UpdateUI()
        {
            if (CustomDropdown == null)
                return;
            for (int i = 0; i < CustomDropdown.dropdownItems.Count; i++)
            {
                if (string.IsNullOrEmpty(UID))
                    if (CustomDropdown != null)
                        UID = CustomDropdown.name;
                if (CustomDropdown != null)
                {
                    bool isChinese = MultiLanguage.Instance.CurrentLanguage == MultiLanguage.PresetLanguage.Chinese;
                    try
                    {
                        CustomDropdown.dropdownItems[i].itemName = isChinese ? languages[i].Chinese : languages[i].English;
                    }
                    catch (Exception)
                    {
                        // On any failure, such as the list having fewer entries than the dropdown
                        // has items, the dropdown's GameObject name is logged. The exception is
                        // then rethrown, so the rest of UpdateLanguage still stops.
                        Debug.Log(CustomDropdown.gameObject.name);
                        throw;
                    }

                }

            }
            // Called once, after every item name has been set, so it works from the finished set
            // of names.
            CustomDropdown.UpdateUI();
        }
    }
    [Serializable]
    public class InputFieldGroup
    {
        public string UID = "";
        public MultiLanguage.Languages InputFieldText = new();
        public MultiLanguage.Languages PlaceHolderText = new();

        /// <summary>
        /// Every field in the list gets the same text, and null entries are skipped. This group's
        /// UpdateUI does not fill UID, so the tag that the Add methods and FindThisText rely on
        /// must be set by hand.
        /// </summary>
        public List<TMP_InputField> InputField;
        public List<TextMeshProUGUI> PlanceHolder = new();

        public void UpdateUI()
        {
            for (int i = 0; i < InputField.Count; i++)
            {
                if (InputField[i] != null)
                {
                    // Writing the text replaces whatever the field held, including user input. An
                    // incomplete text set writes an empty string, which clears the field.
                    InputField[i].text = MultiLanguage.MatchText(InputFieldText);
                }
            }
            for (int i = 0; i < PlanceHolder.Count; i++)
            {
                if (PlanceHolder[i] != null)
                {
                    // Placeholders get their own text set, resolved separately, so a field can
                    // have placeholder text while its main text is empty.
                    PlanceHolder[i].text = MultiLanguage.MatchText(PlaceHolderText);
                }
            }

        }
    }
    [System.Serializable]
    public class TooltipContentGroup
    {
        public string UID = "";
        public MultiLanguage.Languages languages = new(); //description
        public TooltipContent TooltipContent;
        /// <summary>
        /// The single TooltipContent and every entry of TooltipContents receive the same
        /// description. The list's Count is read without a null check, so the list must exist even
        /// when it is empty.
        /// </summary>
        public List<TooltipContent> TooltipContents; //description

        public void UpdateUI()
        {
            if (TooltipContent != null)
            {
                // The single tooltip's name takes priority for the tag. The list's first element
                // is used only when UID is still empty after that.
                if (string.IsNullOrEmpty(UID)) UID = TooltipContent.name;
                TooltipContent.description = MultiLanguage.MatchText(languages);
            }
            if (TooltipContents.Count > 0)
            {
                // The first list element must be non-null when it supplies the tag, because its
                // name is read directly.
                if (string.IsNullOrEmpty(UID)) UID = TooltipContents[0].name;
                for (int i = 0; i < TooltipContents.Count; i++)
                {
                    TooltipContents[i].description = MultiLanguage.MatchText(languages);
                }
            }
        }
    }
    [Serializable]
    public class TextMeshProUGUIGroup
    {
        public string UID = "";
        public MultiLanguage.Languages languages = new();                 //Title
        /// <summary>
        /// Every non-null text object in the list gets the same string. UID comes from the first
        /// non-null object when it is empty.
        /// </summary>
        public List<TextMeshProUGUI> TextMeshProUGUI;
        public void UpdateUI()
        {
            for (int i = 0; i < TextMeshProUGUI.Count; i++)
            {
                if (string.IsNullOrEmpty(UID))
                    if (TextMeshProUGUI[i] != null)
                        UID = TextMeshProUGUI[i].name;
                if (TextMeshProUGUI[i] != null)
                {
                    TextMeshProUGUI[i].text = MultiLanguage.MatchText(languages);
                }
            }
        }
    }
    #endregion

    //不同类使用的语言包容器
    public List<MainPanelButtonGroup> MainPanelButtons; //主面板按钮
    /// <summary>
    /// UpdateLanguage and the editor tools read these lists without null checks, so each list must
    /// exist, even if it is empty.
    /// </summary>
    public List<SettingsButtonGroup> SettingsButtons;   //设置按钮
    public List<MainButtonGroup> MainButtons;           //主面板按钮
    public List<HorizontalSelectorGroup> HorizontalSelectors;           //水平选择器
    public List<DropdownMultiSelectGroup> DropdownMultiSelects;          //多重选择菜单
    public List<CustomDropdownGroup> CustomDropdowns;          //自定义下拉菜单
    public List<InputFieldGroup> InputFields;            //输入框
    public List<TooltipContentGroup> TooltipContents;         //工具提示内容
    public List<ModalWindowManagerGroup> ModalWindowManagers;    //弹窗管理器
    public List<PieChartGroup> PieCharts;             //饼图


    public List<ShortcutButtonGroup> ShortcutButtons;          //快捷操作窗口中的按钮
    public List<TextMeshProUGUIGroup> TextMeshProUGUIs;         //UnityUI Text

    //待补充进字库的文本
    [TextArea]
    public string CheckTexts;


    #region MainPanelButtonGroup
    /// <summary>
    /// Replaces the text set of the group whose UID equals WordTag exactly; a tag with no match
    /// adds nothing. Exists and Find each walk the list, and with duplicate tags only the first
    /// match is changed. The group keeps a reference to the passed object, so later edits to that
    /// object show up in the group.
    /// </summary>
    private void UpdateMainPanelButton(string WordTag, Languages languages)
    {
        if (MainPanelButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            MainPanelButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region SettingsButtonGroup
    /// <summary>
    /// Same exact-tag lookup as UpdateMainPanelButton, replacing both the title set and the
    /// description set of the first matching group.
    /// </summary>
    private void AddSettingsButton(string WordTag, Languages TitleText, Languages DescriptionText)
    {
        //如果已存在相同标记，就进行更新
        if (SettingsButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            SettingsButtonGroup group = SettingsButtons.Find(target => target.UID.Equals(WordTag));
            group.TitleText = TitleText;
            group.DescriptionText = DescriptionText;
        }
    }
    #endregion

    #region MainButtonGroup
    /// <summary>
    /// Same exact-tag update as UpdateMainPanelButton, applied to MainButtons; an unknown tag
    /// changes nothing.
    /// </summary>
    private void AddMainButton(string WordTag, Languages languages)
    {
        //如果已存在相同标记，就进行更新
        if (MainButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            MainButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region HorizontalSelectorGroup
    /// <summary>
    /// Replaces the whole per-item list of the first selector group with this tag. The new list
    /// must still have no more entries than that selector's itemList.
    /// </summary>
    private void AddHorizontalSelector(string WordTag, List<Languages> languages)
    {
        //如果已存在相同标记，就进行更新
        if (HorizontalSelectors.Exists(target => target.UID.Equals(WordTag)))
        {
            HorizontalSelectors.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region DropdownMultiSelectGroup
    /// <summary>
    /// Same exact-tag update, applied to the single language pair of a multi-select dropdown group.
    /// </summary>
    private void AddDropdownMultiSelect(string WordTag, Languages languages)
    {
        //如果已存在相同标记，就进行更新
        if (DropdownMultiSelects.Exists(target => target.UID.Equals(WordTag)))
        {
            DropdownMultiSelects.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region CustomDropdownGroup
    private void AddCustomDropdown(string WordTag, Languages languages)
    {
    }
    #endregion

    #region InputFieldGroup
    /// <summary>
    /// 文本不做备份
    /// </summary>
    private void AddInputField(string WordTag, Languages InputFieldText, Languages PlanceHolderText)
    {
        //如果已存在相同标记，就进行更新
        if (InputFields.Exists(target => target.UID.Equals(WordTag)))
        {
            // The group with this tag gets both new sets. Because InputFieldGroup does not fill
            // UID itself, a match depends on a tag set by hand.
            InputFieldGroup group = InputFields.Find(target => target.UID.Equals(WordTag));
            group.InputFieldText = InputFieldText;
            group.PlaceHolderText = PlanceHolderText;
        }
    }
    #endregion

    #region TooltipContentGroup
    private void AddTooltipContent(string WordTag, Languages languages)
    {
        //如果已存在相同标记，就进行更新
        if (TooltipContents.Exists(target => target.UID.Equals(WordTag)))
        {
            // Same exact-tag update, applied to the description set of the first tooltip group
            // with this tag.
            TooltipContents.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region ModalWindowManagerGroup
    private void AddModalWindowManager(string WordTag, Languages TitleText, Languages DescriptionText)
    {
        //如果已存在相同标记，就进行更新
        if (ModalWindowManagers.Exists(target => target.UID.Equals(WordTag)))
        {
            // Replaces the title and description sets of the first modal window group whose UID
            // equals WordTag.
            ModalWindowManagerGroup group = ModalWindowManagers.Find(target => target.UID.Equals(WordTag));
            group.TitleText = TitleText;
            group.DescriptionText = DescriptionText;
        }
    }
    #endregion

    #region PieChartGroup
    private void AddPieChart(string WordTag, List<Languages> languages)
    {
        //如果已存在相同标记，就进行更新
        if (PieCharts.Exists(target => target.UID.Equals(WordTag)))
        {
            // Replaces the per-slice list of the first pie chart group with this tag. The new list
            // needs an entry for every slice.
            PieCharts.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region ShortcutButtonGroup
    private void AddShortcutButton(string WordTag, Languages languages)
    {
        //如果已存在相同标记，就进行更新
        if (ShortcutButtons.Exists(target => target.UID.Equals(WordTag)))
        {
            // Same exact-tag update, applied to the first shortcut button group with this tag.
            ShortcutButtons.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    #region TextMeshProUGUIGroup
    private void AddTextMeshProUGUI(string WordTag, Languages languages)
    {
        //如果已存在相同标记，就进行更新
        if (TextMeshProUGUIs.Exists(target => target.UID.Equals(WordTag)))
        {
            // Same exact-tag update, applied to the first text group with this tag.
            TextMeshProUGUIs.Find(target => target.UID.Equals(WordTag)).languages = languages;
        }
    }
    #endregion

    /// <summary>
    /// The first component to wake becomes Instance, and a later one leaves it in place. With
    /// ExecuteAlways, this also happens in edit mode.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    /// <summary>
    /// Resolves the start-up language number, applies it and syncs the selector, but only in play
    /// mode. ExecuteAlways also runs Start in the editor, where nothing should be persisted.
    /// </summary>
    void Start()
    {

        //确认是运行中执行
        if (Application.IsPlaying(gameObject))
        {
            // The number follows the PresetLanguage order, 0 Chinese to 3 Korean.
            int languageInt = 0;

            //非云端版导入配置文件的语言信息
            if(SysConfig.Instance.IsStandalone)
            {
                    // In standalone mode the number comes from the configuration string. int.Parse
                    // throws if that string is not a whole number.
                    languageInt = int.Parse(SysConfig.Instance.Language);   
            }
            else
            {
                //检查本地已保存的语言信息（这个会出现在云端）
                languageInt = PlayerPrefs.GetInt("CurrentLanguage", 1);
            }

            //第一次启动的话，根据电脑语言加载
            if (SysConfig.Instance.FirstTimeStartUp == "1")
            {
                // On first start the operating-system language replaces the stored choice. All
                // three Chinese variants map to 0, English and every unlisted language map to 1,
                // Japanese maps to 2 and Korean to 3. The flag is then set to "0" and the
                // configuration is rewritten, so later starts take the stored path.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.English:
                        languageInt = 1;
                        break;
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                    case SystemLanguage.ChineseTraditional:
                        languageInt = 0;
                        break;
                    case SystemLanguage.Japanese:
                        languageInt = 2;
                        break;
                    case SystemLanguage.Korean:
                        languageInt = 3;
                        break;
                    default:
                        languageInt = 1;
                        break;
                }
                SysConfig.Instance.FirstTimeStartUp = "0";
                SysConfig.Instance.RewriteConfig();
            }
            //加载界面语言
            SwitchLanguage(languageInt);
            //更新UI和初始化BTN界面
            LanguageSelector.defaultIndex = LanguageSelector.index = languageInt;
            // UpdateLanguage runs once more after the selector has taken the new index, even
            // though SwitchLanguage already pushed the texts. This refills every group after the
            // selector refresh.
            LanguageSelector.UpdateUI();
            UpdateLanguage();
        }
    }

    //执行更新语言
    void Update()
    {
        // In edit mode only, each frame restores Instance if it is null and lets RefreshLanguage
        // apply an Inspector change of CurrentLanguage. Play mode relies on the SwitchLanguage
        // calls instead.
        if (!Application.IsPlaying(gameObject))
        {
            if (Instance == null)
            {
                Instance = this;
            }
            RefreshLanguage();
        }

    }
    //查看标记的文本
    public string GetTagLanguage(string tag)
    {
        return "";
    }

    /// <summary>
    /// Pushes the current language into every group list in a fixed order. Each group resolves its
    /// text through MatchText, so CurrentLanguage and Instance must be set before this is called.
    /// An exception in one group stops all later lists from updating.
    /// </summary>
    [ContextMenu("UpdateLanguage")]
    public void UpdateLanguage()
    {
        //更新主面板按钮
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            MainPanelButtons[i].UpdateUI();
        }
        //更新设置按钮
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            SettingsButtons[i].UpdateUI();
        }
        //横向多文本选择器
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            HorizontalSelectors[i].UpdateUI();
        }
        //多选菜单
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            DropdownMultiSelects[i].UpdateUI();
        }

        //下拉菜单
        for (int i = 0; i < CustomDropdowns.Count; i++)
        {
            // Unlike the other lists, CustomDropdowns picks Chinese or English directly rather
            // than through MatchText, so Japanese and Korean show English here.
            CustomDropdowns[i].UpdateUI();
        }
        //输入框
        for (int i = 0; i < InputFields.Count; i++)
        {
            InputFields[i].UpdateUI();
        }
        //普通按钮（左侧展开的按钮）
        for (int i = 0; i < MainButtons.Count; i++)
        {
            MainButtons[i].UpdateUI();
        }
        //更新工具提示
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            TooltipContents[i].UpdateUI();
        }
        //更新弹窗管理器
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            ModalWindowManagers[i].UpdateUI();
        }
        //更新饼图
        for (int i = 0; i < PieCharts.Count; i++)
        {
            PieCharts[i].UpdateUI();
        }
        //更新快捷按钮
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            ShortcutButtons[i].UpdateUI();
        }
        //更新UnityUI文本
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            TextMeshProUGUIs[i].UpdateUI();
        }
    }

    [ContextMenu("UseCodeRecordLaguage")]
    public void UseCodeRecordLaguage()
    {
    }

    /// <summary>
    /// 根据枚举切换语言
    /// </summary>
    public void RefreshLanguage()
    {
        // Runs UpdateLanguage only when CurrentLanguage differs from the last pushed value.
        // Example: with Chinese recorded and the Inspector set to Korean, the next frame updates
        // all groups, records Korean, calls UIFix and logs. Later frames do nothing until the
        // value changes again.
        if (LanguageRecord != CurrentLanguage)
        {
            UpdateLanguage();
            LanguageRecord = CurrentLanguage;
            ShiftCanvas.UIFix();
            Debug.Log($"Switch language to {CurrentLanguage}");
        }
    }

    /// <summary>
    /// Toggles between Chinese and English: Chinese becomes English and English becomes Chinese,
    /// while Japanese and Korean stay as they are and are only stored again. The number goes to
    /// SysConfig.Language in standalone mode, rewriting the configuration only when it changed, and
    /// to PlayerPrefs otherwise. All groups and the other modules are then refreshed; UIFix is not
    /// called here.
    /// </summary>
    public void SwitchLanguage()
    {
        switch (CurrentLanguage)
        {
            case PresetLanguage.Chinese:
                CurrentLanguage = PresetLanguage.English;
                
                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "1")
                    {
                        SysConfig.Instance.Language = "1";
                        SysConfig.Instance.RewriteConfig();
                    }

                }else
                PlayerPrefs.SetInt("CurrentLanguage", 1);
                break;
            case PresetLanguage.English:
                CurrentLanguage = PresetLanguage.Chinese;

                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "0")
                    {
                        SysConfig.Instance.Language = "0";
                        SysConfig.Instance.RewriteConfig();
                    }

                }else
                PlayerPrefs.SetInt("CurrentLanguage", 0);
                break;

            case PresetLanguage.Japanese:
                CurrentLanguage = PresetLanguage.Japanese;

                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "2")
                    {
                        SysConfig.Instance.Language = "2";
                        SysConfig.Instance.RewriteConfig();
                    }
                }
                else
                PlayerPrefs.SetInt("CurrentLanguage", 2);
                break;

            case PresetLanguage.Korean:
                CurrentLanguage = PresetLanguage.Korean;

                if (SysConfig.Instance.IsStandalone)
                {
                    if (SysConfig.Instance.Language != "3")
                    {
                        SysConfig.Instance.Language = "3";
                        SysConfig.Instance.RewriteConfig();
                    }
                }
                else
                PlayerPrefs.SetInt("CurrentLanguage", 3);
                break;

            default:
                break;
        }
        UpdateLanguage();
        OtherUpdate();
    }
    /// <summary>
    /// Sets the language from its number in PresetLanguage order, stores that number like the other
    /// overload, then refreshes the groups, the other modules and ShiftCanvas. An index outside 0
    /// to 3 matches no case and leaves CurrentLanguage unchanged, yet the index is still stored.
    /// </summary>
    public void SwitchLanguage(int LanguageIndex)
    {
        switch (LanguageIndex)
        {
            case 0:
                CurrentLanguage = PresetLanguage.Chinese;
                break;
            case 1:
                CurrentLanguage = PresetLanguage.English;
                break;
            case 2:
                CurrentLanguage = PresetLanguage.Japanese;
                break;
            case 3:
                CurrentLanguage = PresetLanguage.Korean;
                break;
        }

                       if (SysConfig.Instance.IsStandalone)
                {
                    // Comparing the string form skips rewriting the configuration when the stored
                    // number is already the same.
                    if (SysConfig.Instance.Language != LanguageIndex.ToString())
                    {
                        SysConfig.Instance.Language = LanguageIndex.ToString();
                        SysConfig.Instance.RewriteConfig();
                    }
                }
                else
                PlayerPrefs.SetInt("CurrentLanguage", LanguageIndex);
        // UpdateLanguage must run after CurrentLanguage is set, since MatchText reads it.
        // OtherUpdate and UIFix follow so they see the updated texts.
        UpdateLanguage();
        OtherUpdate();
        ShiftCanvas.UIFix();
    }


    [ContextMenu("UpdateDevInfo")]
    public void UpdateDevInfo()
    {
    }
    public void UpdateDevInfo(string RT, string Version, string SDK)
    {
    }

    /// <summary>
    /// Lets three other singleton classes refresh their own language-dependent UI after the groups
    /// are updated. Each class's Instance is read without a null check.
    /// </summary>
    private void OtherUpdate()
    {
        Global.Instance.Color_UpdateRenderModeUI();//主界面颜色模式语言
        ElectronicFenceGenerator.Instance.ReNameTextCheck();
        LidarController.Instance.UI_ChangeTool();
    }

    /// <summary>
    /// 根据String搜索哪里定义了这个文本
    /// </summary>
    #region 输入String搜索字符串
    [ContextMenu("FindThisText")]
    public void FindThisText()
    {
        // Checks each group list in turn and logs only the first entry per list whose tag or any
        // language text contains FindThis, then moves on to the next list. Horizontal selectors
        // and pie charts are matched on their tag alone. An empty FindThis skips the search, since
        // every string contains the empty string.
        if (!string.IsNullOrEmpty(FindThis))
        {
            #region 预设文本分类定义
            #region MainPanelButtonGroup
            for (int i = 0; i < MainPanelButtons.Count; i++)
            {
                if (MainPanelButtons[i].UID.Contains(FindThis) ||
                MainPanelButtons[i].languages.Chinese.Contains(FindThis) ||
                MainPanelButtons[i].languages.English.Contains(FindThis) ||
                MainPanelButtons[i].languages.Japanese.Contains(FindThis) ||
                MainPanelButtons[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in MainPanelButtons Group, tag: {MainPanelButtons[i].UID} Index: {i}");
                    // The break ends the scan of this list after its first match; later matches in
                    // the same list are not reported.
                    break;
                }
            }
            #endregion

            #region SettingsButtonGroup
            for (int i = 0; i < SettingsButtons.Count; i++)
            {
                if (SettingsButtons[i].UID.Contains(FindThis) ||
                SettingsButtons[i].TitleText.Chinese.Contains(FindThis) ||
                SettingsButtons[i].TitleText.English.Contains(FindThis) ||
                SettingsButtons[i].TitleText.Japanese.Contains(FindThis) ||
                SettingsButtons[i].TitleText.Korean.Contains(FindThis) ||
                SettingsButtons[i].DescriptionText.Chinese.Contains(FindThis) ||
                SettingsButtons[i].DescriptionText.English.Contains(FindThis) ||
                SettingsButtons[i].DescriptionText.Japanese.Contains(FindThis) ||
                SettingsButtons[i].DescriptionText.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in SettingsButtons Group, tag: {SettingsButtons[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region MainButtonGroup
            for (int i = 0; i < MainButtons.Count; i++)
            {
                if (MainButtons[i].UID.Contains(FindThis) ||
                MainButtons[i].languages.Chinese.Contains(FindThis) ||
                MainButtons[i].languages.English.Contains(FindThis) ||
                MainButtons[i].languages.Japanese.Contains(FindThis) ||
                MainButtons[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in MainButtons Group, tag: {MainButtons[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region HorizontalSelectorGroup
            for (int i = 0; i < HorizontalSelectors.Count; i++)
            {
                if (HorizontalSelectors[i].UID.Contains(FindThis)
                )
                {
                    Debug.Log($"{FindThis} in HorizontalSelectors Group, tag: {HorizontalSelectors[i].UID} Index: {i}");
                    break;
                }
            }

            #endregion

            #region DropdownMultiSelectGroup
            for (int i = 0; i < DropdownMultiSelects.Count; i++)
            {
                if (DropdownMultiSelects[i].UID.Contains(FindThis) ||
                DropdownMultiSelects[i].languages.Chinese.Contains(FindThis) ||
                DropdownMultiSelects[i].languages.English.Contains(FindThis) ||
                DropdownMultiSelects[i].languages.Japanese.Contains(FindThis) ||
                DropdownMultiSelects[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in HorizontalSelectors Group, tag: {DropdownMultiSelects[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region InputFieldGroup
            for (int i = 0; i < InputFields.Count; i++)
            {
                if (InputFields[i].UID.Contains(FindThis) ||
                InputFields[i].InputFieldText.Chinese.Contains(FindThis) ||
                InputFields[i].InputFieldText.English.Contains(FindThis) ||
                InputFields[i].InputFieldText.Japanese.Contains(FindThis) ||
                InputFields[i].InputFieldText.Korean.Contains(FindThis) ||

                InputFields[i].PlaceHolderText.Chinese.Contains(FindThis) ||
                InputFields[i].PlaceHolderText.English.Contains(FindThis) ||
                InputFields[i].PlaceHolderText.Japanese.Contains(FindThis) ||
                InputFields[i].PlaceHolderText.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in InputFields Group, tag: {InputFields[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region TooltipContentGroup
            for (int i = 0; i < TooltipContents.Count; i++)
            {
                if (
                TooltipContents[i].UID.Contains(FindThis) ||
                TooltipContents[i].languages.Chinese.Contains(FindThis) ||
                TooltipContents[i].languages.English.Contains(FindThis) ||
                TooltipContents[i].languages.Japanese.Contains(FindThis) ||
                TooltipContents[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in TooltipContents Group, tag: {TooltipContents[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region ModalWindowManagerGroup
            for (int i = 0; i < ModalWindowManagers.Count; i++)
            {
                if (ModalWindowManagers[i].UID.Contains(FindThis) ||
                ModalWindowManagers[i].TitleText.Chinese.Contains(FindThis) ||
                ModalWindowManagers[i].TitleText.English.Contains(FindThis) ||
                ModalWindowManagers[i].TitleText.Japanese.Contains(FindThis) ||
                ModalWindowManagers[i].TitleText.Korean.Contains(FindThis) ||
                ModalWindowManagers[i].DescriptionText.Chinese.Contains(FindThis) ||
                ModalWindowManagers[i].DescriptionText.English.Contains(FindThis) ||
                ModalWindowManagers[i].DescriptionText.Japanese.Contains(FindThis) ||
                ModalWindowManagers[i].DescriptionText.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in ModalWindowManagers Group, tag: {ModalWindowManagers[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region PieChartGroup
            for (int i = 0; i < PieCharts.Count; i++)
            {
                if (
                PieCharts[i].UID.Contains(FindThis)
                )
                {
                    Debug.Log($"{FindThis} in PieCharts Group, tag: {PieCharts[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region ShortcutButtonGroup
            for (int i = 0; i < ShortcutButtons.Count; i++)
            {
                if (ShortcutButtons[i].UID.Contains(FindThis) ||
                ShortcutButtons[i].languages.Chinese.Contains(FindThis) ||
                ShortcutButtons[i].languages.English.Contains(FindThis) ||
                ShortcutButtons[i].languages.Japanese.Contains(FindThis) ||
                ShortcutButtons[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in ShortcutButtons Group, tag: {ShortcutButtons[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion

            #region TextMeshProUGUIGroup
            for (int i = 0; i < TextMeshProUGUIs.Count; i++)
            {
                if (TextMeshProUGUIs[i].UID.Contains(FindThis) ||
                TextMeshProUGUIs[i].languages.Chinese.Contains(FindThis) ||
                TextMeshProUGUIs[i].languages.English.Contains(FindThis) ||
                TextMeshProUGUIs[i].languages.Japanese.Contains(FindThis) ||
                TextMeshProUGUIs[i].languages.Korean.Contains(FindThis))
                {
                    Debug.Log($"{FindThis} in TextMeshProUGUIs Group, tag: {TextMeshProUGUIs[i].UID} Index: {i}");
                    break;
                }
            }
            #endregion
            #endregion
            // Logged after all lists are checked, whether or not anything matched.
            Debug.Log($"Search finished!!!");
        }
    }
    #endregion

    /// <summary>
    /// 根据文本类提取UI文本
    /// </summary>
    /// <param name="languages"></param>
    /// <returns></returns>
    public static string MatchText(Languages languages)
    {
        //确保各语言文本都存在
        if (string.IsNullOrEmpty(languages.Chinese)
            || string.IsNullOrEmpty(languages.English)
            || string.IsNullOrEmpty(languages.Japanese)
            || string.IsNullOrEmpty(languages.Korean))
        {
            // An entry counts only when all four texts are present. If any one is null or empty,
            // the result is empty for every language. Example: Chinese "a", English "b", Japanese
            // "" and Korean "d" gives "" even when English is current.
            return string.Empty;
        }
        // Reads the language from the shared Instance, so Instance must be set before any group
        // updates.
        switch (Instance.CurrentLanguage)
        {
            case PresetLanguage.Chinese:
                return languages.Chinese;
            case PresetLanguage.English:
                return languages.English;
            case PresetLanguage.Japanese:
                return languages.Japanese;
            case PresetLanguage.Korean:
                return languages.Korean;
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Leaves the actual change to the NextLanguage button's listeners, then starts a coroutine
    /// that calls UIFix half a second later. StartCoroutine needs this component's GameObject to be
    /// active.
    /// </summary>
    public void LanguageLoop()
    {
        NextLanguage.onClick.Invoke();
        StartCoroutine(WaitToUIFix());
    }
    private IEnumerator WaitToUIFix()
    {
        // WaitForSeconds counts scaled time, so a time scale of zero holds back UIFix until time
        // runs again.
        yield return new WaitForSeconds(0.5f);
        ShiftCanvas.UIFix();
    }


    #region 检测用函数区

    //筛选韩语语文
    void CheckForKoreanCharacters(string text, string elementInfo)
    {
        // Each qualifying character is logged once per occurrence with elementInfo, so a repeated
        // character appears in the log repeatedly.
        foreach (char c in text)
        {
            // The three ranges are the Hangul syllables, Hangul Jamo and Hangul compatibility Jamo
            // blocks, compared as UTF-16 code units.
            if ((c >= '\uAC00' && c <= '\uD7A3') || // 完整韩文音节
                (c >= '\u1100' && c <= '\u11FF') || // 基本字母区
                (c >= '\u3130' && c <= '\u318F'))   // 兼容字母区
            {
                Debug.Log(string.Format("韩语字符 '{0}' 来自: {1}", c, elementInfo));
            }
        }
    }

    //计算当前的字符文本
    [ContextMenu("CalculateFontText_CHN")]
    public void CalculateFontText_CHN()
    {
        // Collects the Chinese text of every entry, joins the texts, strips whitespace, keeps each
        // character once, sorts by UTF-16 value and logs the result as one string. Example: texts
        // "ca" and "b a" join to "cab a", lose the space to "caba", dedupe to "cab" and sort to
        // "abc".
        List<string> allTexts = new List<string>();

        // 收集文本
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            allTexts.Add(MainPanelButtons[i].languages.Chinese);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            allTexts.Add(SettingsButtons[i].TitleText.Chinese);
            allTexts.Add(SettingsButtons[i].DescriptionText.Chinese);
        }

        for (int i = 0; i < MainButtons.Count; i++)
        {
            allTexts.Add(MainButtons[i].languages.Chinese);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                allTexts.Add(HorizontalSelectors[i].languages[j].Chinese);
            }
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            allTexts.Add(DropdownMultiSelects[i].languages.Chinese);
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            allTexts.Add(InputFields[i].InputFieldText.Chinese);
            allTexts.Add(InputFields[i].PlaceHolderText.Chinese);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            allTexts.Add(TooltipContents[i].languages.Chinese);
        }

        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            allTexts.Add(ModalWindowManagers[i].TitleText.Chinese);
            allTexts.Add(ModalWindowManagers[i].DescriptionText.Chinese);
        }

        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                allTexts.Add(PieCharts[i].languages[j].Chinese);
            }
        }

        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            allTexts.Add(ShortcutButtons[i].languages.Chinese);
        }

        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            // Text groups whose set is null are skipped.
            if (TextMeshProUGUIs[i].languages != null)
            {
                allTexts.Add(TextMeshProUGUIs[i].languages.Chinese);
            }
        }

        // string.Join treats null entries as empty, so missing texts add nothing. Distinct keeps
        // the first occurrence of each character before the sort.
        char[] fontChars = RemoveWhitespace(string.Join("", allTexts)).Distinct().ToArray();
        Array.Sort(fontChars);

        // The result is only logged; CurrentFontText is not changed here.
        Debug.Log(new string(fontChars));
    }

    [ContextMenu("CalculateFontText_JAP")]
    public void CalculateFontText_JAP()
    {
        // Same collection, cleanup and sort as CalculateFontText_CHN, using the Japanese text of
        // every entry.
        List<string> allTexts = new List<string>();

        // 收集文本
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            allTexts.Add(MainPanelButtons[i].languages.Japanese);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            allTexts.Add(SettingsButtons[i].TitleText.Japanese);
            allTexts.Add(SettingsButtons[i].DescriptionText.Japanese);
        }

        for (int i = 0; i < MainButtons.Count; i++)
        {
            allTexts.Add(MainButtons[i].languages.Japanese);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                allTexts.Add(HorizontalSelectors[i].languages[j].Japanese);
            }
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            allTexts.Add(DropdownMultiSelects[i].languages.Japanese);
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            allTexts.Add(InputFields[i].InputFieldText.Japanese);
            allTexts.Add(InputFields[i].PlaceHolderText.Japanese);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            allTexts.Add(TooltipContents[i].languages.Japanese);
        }

        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            allTexts.Add(ModalWindowManagers[i].TitleText.Japanese);
            allTexts.Add(ModalWindowManagers[i].DescriptionText.Japanese);
        }

        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                allTexts.Add(PieCharts[i].languages[j].Japanese);
            }
        }

        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            allTexts.Add(ShortcutButtons[i].languages.Japanese);
        }

        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                allTexts.Add(TextMeshProUGUIs[i].languages.Japanese);
            }
        }

        char[] fontChars = RemoveWhitespace(string.Join("", allTexts)).Distinct().ToArray();
        Array.Sort(fontChars);

        Debug.Log(new string(fontChars));
    }

    [ContextMenu("CalculateFontText_KOR")]
    public void CalculateFontText_KOR()
    {
        // Same collection, cleanup and sort as CalculateFontText_CHN, using the Korean text of
        // every entry.
        List<string> allTexts = new List<string>();

        // 收集文本
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            allTexts.Add(MainPanelButtons[i].languages.Korean);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            allTexts.Add(SettingsButtons[i].TitleText.Korean);
            allTexts.Add(SettingsButtons[i].DescriptionText.Korean);
        }

        for (int i = 0; i < MainButtons.Count; i++)
        {
            allTexts.Add(MainButtons[i].languages.Korean);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                allTexts.Add(HorizontalSelectors[i].languages[j].Korean);
            }
        }
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            allTexts.Add(DropdownMultiSelects[i].languages.Korean);
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            allTexts.Add(InputFields[i].InputFieldText.Korean);
            allTexts.Add(InputFields[i].PlaceHolderText.Korean);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            allTexts.Add(TooltipContents[i].languages.Korean);
        }

        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            allTexts.Add(ModalWindowManagers[i].TitleText.Korean);
            allTexts.Add(ModalWindowManagers[i].DescriptionText.Korean);
        }

        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                allTexts.Add(PieCharts[i].languages[j].Korean);
            }
        }

        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            allTexts.Add(ShortcutButtons[i].languages.Korean);
        }

        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                allTexts.Add(TextMeshProUGUIs[i].languages.Korean);
            }
        }

        char[] fontChars = RemoveWhitespace(string.Join("", allTexts)).Distinct().ToArray();
        Array.Sort(fontChars);

        Debug.Log(new string(fontChars));
    }

    #region 去空格
    private static string RemoveWhitespace(string input)
    {
        // In .NET, \s matches all Unicode whitespace, so ideographic spaces, tabs and line breaks
        // are removed along with ordinary spaces.
        return Regex.Replace(input, @"\s+", "");
    }
    #endregion

    #endregion

    #region 替换英文标点为中文
    [ContextMenu("ReplaceChinesePunctuation")]
    public void ReplaceChinesePunctuation()
    {
        //主面板按钮
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            // Rewrites the Chinese text of every entry in place, turning ASCII comma, period,
            // question mark, exclamation mark and colon into their full-width forms; other
            // languages are left alone. Example: "a,b." becomes "a，b。". Every Chinese text must be
            // non-null, since Replace is called on it directly.
            MainPanelButtons[i].languages.Chinese = MainPanelButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //设置按钮
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            SettingsButtons[i].TitleText.Chinese = SettingsButtons[i].TitleText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            SettingsButtons[i].DescriptionText.Chinese = SettingsButtons[i].DescriptionText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //主面板按钮
        for (int i = 0; i < MainButtons.Count; i++)
        {
            MainButtons[i].languages.Chinese = MainButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //多文本选择器
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                HorizontalSelectors[i].languages[j].Chinese = HorizontalSelectors[i].languages[j].Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }
        //多组选择菜单
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            DropdownMultiSelects[i].languages.Chinese = DropdownMultiSelects[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //输入框
        for (int i = 0; i < InputFields.Count; i++)
        {
            InputFields[i].InputFieldText.Chinese = InputFields[i].InputFieldText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            InputFields[i].PlaceHolderText.Chinese = InputFields[i].PlaceHolderText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //工具提示
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            TooltipContents[i].languages.Chinese = TooltipContents[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //弹出窗口
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            ModalWindowManagers[i].TitleText.Chinese = ModalWindowManagers[i].TitleText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            ModalWindowManagers[i].DescriptionText.Chinese = ModalWindowManagers[i].DescriptionText.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //饼图
        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                PieCharts[i].languages[j].Chinese = PieCharts[i].languages[j].Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }
        //快捷按钮
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            ShortcutButtons[i].languages.Chinese = ShortcutButtons[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
        }
        //文本框
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                TextMeshProUGUIs[i].languages.Chinese = TextMeshProUGUIs[i].languages.Chinese.Replace(",", "，").Replace(".", "。").Replace("?", "？").Replace("!", "！").Replace(":", "：");
            }
        }
        Debug.Log($"Replace Chinese Punctuation All Done");
    }
    #endregion

    #region 空的词组替代为空文本
    //以防万一，除了英语不知道是否存在null的文本位置
    [ContextMenu("ReplaceNull")]
    public void ReplaceNull()
    {
        //主面板按钮
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            // For each entry whose Chinese text is exactly empty, clears the English, Japanese and
            // Korean texts too; entries with Chinese text are untouched. A null Chinese text does
            // not equal "" and is left as it is. Cleared entries then add nothing to the Japanese
            // or Korean character lists, and an empty row pair to the CSV export.
            if (MainPanelButtons[i].languages.Chinese == "")
            {
                MainPanelButtons[i].languages.Chinese ="";
                MainPanelButtons[i].languages.English = "";
                MainPanelButtons[i].languages.Korean = "";
                MainPanelButtons[i].languages.Japanese = "";
            }
        }
        //设置按钮
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            if (SettingsButtons[i].TitleText.Chinese == "")
            {
                SettingsButtons[i].TitleText.Chinese = "";
                SettingsButtons[i].TitleText.English = "";
                SettingsButtons[i].TitleText.Korean = "";
                SettingsButtons[i].TitleText.Japanese = "";
            }
            if (SettingsButtons[i].DescriptionText.Chinese == "")
            {
                SettingsButtons[i].DescriptionText.Chinese = "";
                SettingsButtons[i].DescriptionText.English = "";
                SettingsButtons[i].DescriptionText.Korean = "";
                SettingsButtons[i].DescriptionText.Japanese = "";
            }
        }
        //主面板按钮
        for (int i = 0; i < MainButtons.Count; i++)
        {
            if (MainButtons[i].languages.Chinese == "")
            {
                MainButtons[i].languages.Chinese = "";
                MainButtons[i].languages.English = "";
                MainButtons[i].languages.Korean = "";
                MainButtons[i].languages.Japanese = "";
            }
        }
        //多文本选择器
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                if (HorizontalSelectors[i].languages[j].Chinese == "")
                {
                    HorizontalSelectors[i].languages[j].Chinese = "";
                    HorizontalSelectors[i].languages[j].English = "";
                    HorizontalSelectors[i].languages[j].Korean = "";
                    HorizontalSelectors[i].languages[j].Japanese = "";
                }
            }
        }
        //多组选择菜单
        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            if (DropdownMultiSelects[i].languages.Chinese == "")
            {
                DropdownMultiSelects[i].languages.Chinese = "";
                DropdownMultiSelects[i].languages.English = "";
                DropdownMultiSelects[i].languages.Korean = "";
                DropdownMultiSelects[i].languages.Japanese = "";
            }
        }
        //输入框
        for (int i = 0; i < InputFields.Count; i++)
        {
            // The placeholder set and the main text set of an input field are checked
            // independently, so one can be cleared while the other stays.
            if (InputFields[i].PlaceHolderText.Chinese == "")
            {
                InputFields[i].PlaceHolderText.Chinese = "";
                InputFields[i].PlaceHolderText.English = "";
                InputFields[i].PlaceHolderText.Korean = "";
                InputFields[i].PlaceHolderText.Japanese = "";
            }

            if (InputFields[i].InputFieldText.Chinese == "")
            {
                InputFields[i].InputFieldText.Chinese = "";
                InputFields[i].InputFieldText.English = "";
                InputFields[i].InputFieldText.Korean = "";
                InputFields[i].InputFieldText.Japanese = "";
            }
        }
        //工具提示
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            if (TooltipContents[i].languages.Chinese == "")
            {
                TooltipContents[i].languages.Chinese = "";
                TooltipContents[i].languages.English = "";
                TooltipContents[i].languages.Korean = "";
                TooltipContents[i].languages.Japanese = "";
            }
        }
        //弹出窗口
        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            if (ModalWindowManagers[i].TitleText.Chinese == "")
            {
                ModalWindowManagers[i].TitleText.Chinese = "";
                ModalWindowManagers[i].TitleText.English = "";
                ModalWindowManagers[i].TitleText.Korean = "";
                ModalWindowManagers[i].TitleText.Japanese = "";
            }
            if (ModalWindowManagers[i].DescriptionText.Chinese == "")
            {
                ModalWindowManagers[i].DescriptionText.Chinese = "";
                ModalWindowManagers[i].DescriptionText.English = "";
                ModalWindowManagers[i].DescriptionText.Korean = "";
                ModalWindowManagers[i].DescriptionText.Japanese = "";
            }
        }
        //饼图
        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                if (PieCharts[i].languages[j].Chinese == "")
                {
                    PieCharts[i].languages[j].Chinese = "";
                    PieCharts[i].languages[j].English = "";
                    PieCharts[i].languages[j].Korean = "";
                    PieCharts[i].languages[j].Japanese = "";
                }
            }
        }
        //快捷按钮
        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            if (ShortcutButtons[i].languages.Chinese == "")
            {
                ShortcutButtons[i].languages.Chinese = "";
                ShortcutButtons[i].languages.English = "";
                ShortcutButtons[i].languages.Korean = "";
                ShortcutButtons[i].languages.Japanese = "";
            }
        }
        //文本框
        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages.Chinese == "")
            {
                TextMeshProUGUIs[i].languages.Chinese = "";
                TextMeshProUGUIs[i].languages.English = "";
                TextMeshProUGUIs[i].languages.Korean = "";
                TextMeshProUGUIs[i].languages.Japanese = "";
            }
        }
        Debug.Log($"Replace Chinese Punctuation All Done");
    }
    #endregion

    #region 去除字符串中的尾部空格
    // 去除字符串中的尾部空格
    public static string TrimEndWhitespace(string input)
    {
        // Null and empty input are returned as they are. Otherwise TrimEnd removes all trailing
        // Unicode whitespace, for example "ab \n" becomes "ab", while leading whitespace stays.
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }
        return input.TrimEnd();
    }

    [ContextMenu("TrimEnd")]
    public void TrimEnd()
    {
        // Applies TrimEndWhitespace to all four texts of every entry in place. Trailing whitespace
        // matters because MatchText returns texts verbatim and the multi-select swap matches them
        // as exact substrings.
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            MainPanelButtons[i].languages.Chinese = TrimEndWhitespace(MainPanelButtons[i].languages.Chinese);
            MainPanelButtons[i].languages.English = TrimEndWhitespace(MainPanelButtons[i].languages.English);
            MainPanelButtons[i].languages.Korean = TrimEndWhitespace(MainPanelButtons[i].languages.Korean);
            MainPanelButtons[i].languages.Japanese = TrimEndWhitespace(MainPanelButtons[i].languages.Japanese);
        }

        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            SettingsButtons[i].TitleText.Chinese = TrimEndWhitespace(SettingsButtons[i].TitleText.Chinese);
            SettingsButtons[i].TitleText.English = TrimEndWhitespace(SettingsButtons[i].TitleText.English);
            SettingsButtons[i].TitleText.Korean = TrimEndWhitespace(SettingsButtons[i].TitleText.Korean);
            SettingsButtons[i].TitleText.Japanese = TrimEndWhitespace(SettingsButtons[i].TitleText.Japanese);
            SettingsButtons[i].DescriptionText.Chinese = TrimEndWhitespace(SettingsButtons[i].DescriptionText.Chinese);
            SettingsButtons[i].DescriptionText.English = TrimEndWhitespace(SettingsButtons[i].DescriptionText.English);
            SettingsButtons[i].DescriptionText.Korean = TrimEndWhitespace(SettingsButtons[i].DescriptionText.Korean);
            SettingsButtons[i].DescriptionText.Japanese = TrimEndWhitespace(SettingsButtons[i].DescriptionText.Japanese);
        }

        for (int i = 0; i < MainButtons.Count; i++)
        {
            MainButtons[i].languages.Chinese = TrimEndWhitespace(MainButtons[i].languages.Chinese);
            MainButtons[i].languages.English = TrimEndWhitespace(MainButtons[i].languages.English);
            MainButtons[i].languages.Korean = TrimEndWhitespace(MainButtons[i].languages.Korean);
            MainButtons[i].languages.Japanese = TrimEndWhitespace(MainButtons[i].languages.Japanese);
        }

        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                HorizontalSelectors[i].languages[j].Chinese = TrimEndWhitespace(HorizontalSelectors[i].languages[j].Chinese);
                HorizontalSelectors[i].languages[j].English = TrimEndWhitespace(HorizontalSelectors[i].languages[j].English);
                HorizontalSelectors[i].languages[j].Korean = TrimEndWhitespace(HorizontalSelectors[i].languages[j].Korean);
                HorizontalSelectors[i].languages[j].Japanese = TrimEndWhitespace(HorizontalSelectors[i].languages[j].Japanese);
            }
        }

        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            DropdownMultiSelects[i].languages.Chinese = TrimEndWhitespace(DropdownMultiSelects[i].languages.Chinese);
            DropdownMultiSelects[i].languages.English = TrimEndWhitespace(DropdownMultiSelects[i].languages.English);
            DropdownMultiSelects[i].languages.Korean = TrimEndWhitespace(DropdownMultiSelects[i].languages.Korean);
            DropdownMultiSelects[i].languages.Japanese = TrimEndWhitespace(DropdownMultiSelects[i].languages.Japanese);
        }

        for (int i = 0; i < InputFields.Count; i++)
        {
            InputFields[i].PlaceHolderText.Chinese = TrimEndWhitespace(InputFields[i].PlaceHolderText.Chinese);
            InputFields[i].PlaceHolderText.English = TrimEndWhitespace(InputFields[i].PlaceHolderText.English);
            InputFields[i].PlaceHolderText.Korean = TrimEndWhitespace(InputFields[i].PlaceHolderText.Korean);
            InputFields[i].PlaceHolderText.Japanese = TrimEndWhitespace(InputFields[i].PlaceHolderText.Japanese);
            InputFields[i].InputFieldText.Chinese = TrimEndWhitespace(InputFields[i].InputFieldText.Chinese);
            InputFields[i].InputFieldText.English = TrimEndWhitespace(InputFields[i].InputFieldText.English);
            InputFields[i].InputFieldText.Korean = TrimEndWhitespace(InputFields[i].InputFieldText.Korean);
            InputFields[i].InputFieldText.Japanese = TrimEndWhitespace(InputFields[i].InputFieldText.Japanese);
        }

        for (int i = 0; i < TooltipContents.Count; i++)
        {
            TooltipContents[i].languages.Chinese = TrimEndWhitespace(TooltipContents[i].languages.Chinese);
            TooltipContents[i].languages.English = TrimEndWhitespace(TooltipContents[i].languages.English);
            TooltipContents[i].languages.Korean = TrimEndWhitespace(TooltipContents[i].languages.Korean);
            TooltipContents[i].languages.Japanese = TrimEndWhitespace(TooltipContents[i].languages.Japanese);
        }

        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            ModalWindowManagers[i].TitleText.Chinese = TrimEndWhitespace(ModalWindowManagers[i].TitleText.Chinese);
            ModalWindowManagers[i].TitleText.English = TrimEndWhitespace(ModalWindowManagers[i].TitleText.English);
            ModalWindowManagers[i].TitleText.Korean = TrimEndWhitespace(ModalWindowManagers[i].TitleText.Korean);
            ModalWindowManagers[i].TitleText.Japanese = TrimEndWhitespace(ModalWindowManagers[i].TitleText.Japanese);
            ModalWindowManagers[i].DescriptionText.Chinese = TrimEndWhitespace(ModalWindowManagers[i].DescriptionText.Chinese);
            ModalWindowManagers[i].DescriptionText.English = TrimEndWhitespace(ModalWindowManagers[i].DescriptionText.English);
            ModalWindowManagers[i].DescriptionText.Korean = TrimEndWhitespace(ModalWindowManagers[i].DescriptionText.Korean);
            ModalWindowManagers[i].DescriptionText.Japanese = TrimEndWhitespace(ModalWindowManagers[i].DescriptionText.Japanese);
        }

        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                PieCharts[i].languages[j].Chinese = TrimEndWhitespace(PieCharts[i].languages[j].Chinese);
                PieCharts[i].languages[j].English = TrimEndWhitespace(PieCharts[i].languages[j].English);
                PieCharts[i].languages[j].Korean = TrimEndWhitespace(PieCharts[i].languages[j].Korean);
                PieCharts[i].languages[j].Japanese = TrimEndWhitespace(PieCharts[i].languages[j].Japanese);
            }
        }

        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            ShortcutButtons[i].languages.Chinese = TrimEndWhitespace(ShortcutButtons[i].languages.Chinese);
            ShortcutButtons[i].languages.English = TrimEndWhitespace(ShortcutButtons[i].languages.English);
            ShortcutButtons[i].languages.Korean = TrimEndWhitespace(ShortcutButtons[i].languages.Korean);
            ShortcutButtons[i].languages.Japanese = TrimEndWhitespace(ShortcutButtons[i].languages.Japanese);
        }

        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            TextMeshProUGUIs[i].languages.Chinese = TrimEndWhitespace(TextMeshProUGUIs[i].languages.Chinese);
            TextMeshProUGUIs[i].languages.English = TrimEndWhitespace(TextMeshProUGUIs[i].languages.English);
            TextMeshProUGUIs[i].languages.Korean = TrimEndWhitespace(TextMeshProUGUIs[i].languages.Korean);
            TextMeshProUGUIs[i].languages.Japanese = TrimEndWhitespace(TextMeshProUGUIs[i].languages.Japanese);
        }
        Debug.Log($"Replace Chinese Punctuation All Done");
    }
    #endregion


    //恢复现有文本进字库
    public void RestoreFontText()
    {
        // 将 FontText 转换为 HashSet 以提高查找和添加的性能
        HashSet<char> currentFontCharSet = new HashSet<char>(CurrentFontText);
        // Appends to CurrentFontText each non-whitespace character of CheckTexts that it does not
        // yet contain, in the order they appear. The set also blocks repeats inside CheckTexts.
        // Example: CurrentFontText "ab" and CheckTexts "b c a c d" add c and then d, giving
        // "abcd".
        bool hasNoNewCharsToAdd = true;

        foreach (char c in CheckTexts)
        {
            if (!char.IsWhiteSpace(c) && !currentFontCharSet.Contains(c))
            {
                hasNoNewCharsToAdd = false;
                // The set is updated together with the string, so a character repeated later in
                // CheckTexts is recognised as already present.
                CurrentFontText += c; // 在原字符串后添加新字符
                currentFontCharSet.Add(c); // 将新字符添加到 HashSet 中
                Debug.Log("Add new text: " + c);
            }
        }

        // Logged when CheckTexts holds only whitespace or characters already present, including
        // when it is empty.
        if (hasNoNewCharsToAdd)
        {
            Debug.Log("No new characters found to add to CurrentFontText.");
        }
    }
    public void RestoreFontText_JAP()
    {
        // 将 FontText 转换为 HashSet 以提高查找和添加的性能
        HashSet<char> currentFontCharSet = new HashSet<char>(CurrentFontText_Jap);
        // Same as RestoreFontText, but grows CurrentFontText_Jap from the same CheckTexts.
        bool hasNoNewCharsToAdd = true;

        foreach (char c in CheckTexts)
        {
            if (!char.IsWhiteSpace(c) && !currentFontCharSet.Contains(c))
            {
                hasNoNewCharsToAdd = false;
                CurrentFontText_Jap += c; // 在原字符串后添加新字符
                currentFontCharSet.Add(c); // 将新字符添加到 HashSet 中
                Debug.Log("Add new text: " + c);
            }
        }

        if (hasNoNewCharsToAdd)
        {
            Debug.Log("No new characters found to add to CurrentFontText_Jap.");
        }
    }
    public void RestoreFontText_KOR()
    {
        // 将 FontText 转换为 HashSet 以提高查找和添加的性能
        HashSet<char> currentFontCharSet = new HashSet<char>(CurrentFontText_Kor);
        // Same as RestoreFontText, but grows CurrentFontText_Kor from the same CheckTexts.
        bool hasNoNewCharsToAdd = true;

        foreach (char c in CheckTexts)
        {
            if (!char.IsWhiteSpace(c) && !currentFontCharSet.Contains(c))
            {
                hasNoNewCharsToAdd = false;
                CurrentFontText_Kor += c; // 在原字符串后添加新字符
                currentFontCharSet.Add(c); // 将新字符添加到 HashSet 中
                Debug.Log("Add new text: " + c);
            }
        }

        if (hasNoNewCharsToAdd)
        {
            Debug.Log("No new characters found to add to CurrentFontText_Kor.");
        }
    }

    [ContextMenu("SroteFontText")]
    public void SroteFontText()
    {
        // Collects Chinese and English texts into two lists filled in step, so index i of both
        // lists comes from the same entry. SaveToCSV relies on this to write each pair as one row.
        List<string> allChineseTexts = new List<string>();
        List<string> allEnglishTexts = new List<string>();

        // 收集文本
        for (int i = 0; i < MainPanelButtons.Count; i++)
        {
            allChineseTexts.Add(MainPanelButtons[i].languages.Chinese);
            allEnglishTexts.Add(MainPanelButtons[i].languages.English);
        }
        for (int i = 0; i < SettingsButtons.Count; i++)
        {
            allChineseTexts.Add(SettingsButtons[i].TitleText.Chinese);
            allEnglishTexts.Add(SettingsButtons[i].TitleText.English);
            allChineseTexts.Add(SettingsButtons[i].DescriptionText.Chinese);
            allEnglishTexts.Add(SettingsButtons[i].DescriptionText.English);
        }

        for (int i = 0; i < MainButtons.Count; i++)
        {
            allChineseTexts.Add(MainButtons[i].languages.Chinese);
            allEnglishTexts.Add(MainButtons[i].languages.English);
        }
        for (int i = 0; i < HorizontalSelectors.Count; i++)
        {
            for (int j = 0; j < HorizontalSelectors[i].languages.Count; j++)
            {
                allChineseTexts.Add(HorizontalSelectors[i].languages[j].Chinese);
                allEnglishTexts.Add(HorizontalSelectors[i].languages[j].English);
            }
        }

        for (int i = 0; i < DropdownMultiSelects.Count; i++)
        {
            allChineseTexts.Add(DropdownMultiSelects[i].languages.Chinese);
            allEnglishTexts.Add(DropdownMultiSelects[i].languages.English);
        }
        for (int i = 0; i < InputFields.Count; i++)
        {
            allChineseTexts.Add(InputFields[i].InputFieldText.Chinese);
            allEnglishTexts.Add(InputFields[i].InputFieldText.English);
            allChineseTexts.Add(InputFields[i].PlaceHolderText.Chinese);
            allEnglishTexts.Add(InputFields[i].PlaceHolderText.English);
        }
        for (int i = 0; i < TooltipContents.Count; i++)
        {
            allChineseTexts.Add(TooltipContents[i].languages.Chinese);
            allEnglishTexts.Add(TooltipContents[i].languages.English);
        }

        for (int i = 0; i < ModalWindowManagers.Count; i++)
        {
            allChineseTexts.Add(ModalWindowManagers[i].TitleText.Chinese);
            allEnglishTexts.Add(ModalWindowManagers[i].TitleText.English);
            allChineseTexts.Add(ModalWindowManagers[i].DescriptionText.Chinese);
            allEnglishTexts.Add(ModalWindowManagers[i].DescriptionText.English);
        }

        for (int i = 0; i < PieCharts.Count; i++)
        {
            for (int j = 0; j < PieCharts[i].languages.Count; j++)
            {
                allChineseTexts.Add(PieCharts[i].languages[j].Chinese);
                allEnglishTexts.Add(PieCharts[i].languages[j].English);
            }
        }

        for (int i = 0; i < ShortcutButtons.Count; i++)
        {
            allChineseTexts.Add(ShortcutButtons[i].languages.Chinese);
            allEnglishTexts.Add(ShortcutButtons[i].languages.English);
        }

        for (int i = 0; i < TextMeshProUGUIs.Count; i++)
        {
            if (TextMeshProUGUIs[i].languages != null)
            {
                allChineseTexts.Add(TextMeshProUGUIs[i].languages.Chinese);
                allEnglishTexts.Add(TextMeshProUGUIs[i].languages.English);
            }
        }

        // Save to CSV
        SaveToCSV(allChineseTexts, allEnglishTexts, "Languages.csv");
    }
    private void SaveToCSV(List<string> chineseList, List<string> englishList, string fileName)
    {
        // Writes a header row, then one row per index with both texts in double quotes; commas
        // inside the texts are first turned into full-width commas. The file goes to
        // StreamingAssets under the given name, replacing any existing file with that name.
        StringBuilder csvContent = new StringBuilder();

        // 添加CSV头
        csvContent.AppendLine("Chinese,English");

        // 添加文本内容
        for (int i = 0; i < chineseList.Count; i++)
        {
            // 将英文逗号替换成中文逗号，以防止CSV分列问题
            string Chinese = chineseList[i].Replace(",", "，");
            // englishList is read at the same index as chineseList, so it must be at least as
            // long. A null text throws at its Replace call.
            string English = englishList[i].Replace(",", "，");
            csvContent.AppendLine($"\"{Chinese}\",\"{English}\"");
        }

        // 文本输出
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, fileName);
        // With Encoding.UTF8, WriteAllText writes a byte-order mark before the content.
        System.IO.File.WriteAllText(filePath, csvContent.ToString(), Encoding.UTF8);
        Debug.Log($"CSV file saved to {filePath}");
    }
}
