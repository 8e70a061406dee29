// The scene data that the start path needs: window and notification layouts, dropdown items,
// the colour-scheme textures (blank placeholders) and the LiDAR state icons.
using System;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using UnityEngine;

public static partial class SceneBuilder
{
    static void Common()
    {
        GlobalRef gr = Get<GlobalRef>();
        Global global = Get<Global>();

        // Two point materials (one per colour slot).
        MeshesManager meshes = Get<MeshesManager>();
        while (meshes.pointsMaterial.Count < 2)
        {
            meshes.pointsMaterial.Add(new Material(Shader.Find("PointCloud")));
        }

        // Ten modal windows: their child order gives the indices Global uses (8 password, 9 message).
        Children(gr.ModalWindowsGroups, 10, "ModalWindow", typeof(ModalWindowManager));

        // The notification's two gradient bars.
        Children(gr.UniversalNotification.transform, 1, "Content");
        Children(gr.UniversalNotification.transform.GetChild(0), 2, "Gradient", typeof(UIGradient));

        // Colour schemes: one blank texture and one dropdown item per scheme; 30 pure colours.
        const int schemes = 8;
        global.textures = new Texture2D[schemes];
        global.textures_sprite = new Sprite[schemes];
        for (int i = 0; i < schemes; i++)
        {
            global.textures[i] = Blank(256, 8);
            global.textures_sprite[i] = Sprite.Create(global.textures[i], new Rect(0, 0, 256, 8), Vector2.zero);
            gr.Mode_FixedMulticolor.dropdownItems.Add(new CustomDropdown.Item { itemName = "Scheme " + i, itemIcon = global.textures_sprite[i] });
        }
        global.PureColors = new Texture2D[30];
        for (int i = 0; i < 30; i++)
        {
            global.PureColors[i] = Blank(128, 8);
        }

        // The point materials are the colour materials Global switches.
        global.PCMaterials = new System.Collections.Generic.List<Material>(meshes.pointsMaterial);

        // Selector items: 5 colour modes, 11 render modes, 4 anti-aliasing modes, 4 languages.
        Items(gr.ColorModeSelector, 5);
        Items(gr.RenderModeSelector, 11);
        Items(gr.AntiAliasingSelector, 4);
        Items(Get<MultiLanguage>().LanguageSelector, 4);

        // Slider ranges.
        Range(gr.PixelSizeSlider, 1, 10);
        Range(gr.BGIntensitySlider, 0, 100);
        Range(gr.IntensityRangeLimitSlider, 0, 65536);
        Range(gr.DistanceRangeLimitSlider, 0, 1000);
        Range(gr.DynamicPointsDecaySlider, 0, 100);
        Range(gr.StaticPointsDecaySlider, 0, 100);

        // Components the code looks up on the objects it was given.
        gr.ShowColorSettingButton.gameObject.AddComponent<UIGradient>();
        gr.Mode_FixedSingleColor.handleRect.gameObject.AddComponent<UIGradient>();
        Children(gr.Mode_FixedSingleColor.handleRect, 1, "Gradient", typeof(UIGradient));
        Objects["Main Camera"].AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
        Objects["Main Camera"].AddComponent<LeTai.Asset.TranslucentImage.TranslucentImageSource>();

        // The command tool lists every device command by its name.
        LidarController lc = Get<LidarController>();
        foreach (string name in Enum.GetNames(typeof(LidarController.CURL)))
        {
            lc.LiDARCURLDropDown.dropdownItems.Add(new CustomDropdown.Item { itemName = name });
        }

        // The recorder's capture component sits on the recorder's object.
        Objects["Recorder"].AddComponent<Evereal.VideoCapture.VideoCapture>();

        // Each LiDAR's state icon: child 0 disconnected, child 1 connected.
        UDPClient udp = Get<UDPClient>();
        foreach (Transform state in new[] { udp.LiDARAState, udp.LiDARBState, udp.LiDARCState, udp.LiDARDState })
        {
            Children(state, 2, "State");
        }
    }

    /// <summary>Gives a selector n items (titled by their index) whose choice runs choose(index).</summary>
    public static void Items(HorizontalSelector selector, int n, Action<int> choose = null)
    {
        for (int i = selector.itemList.Count; i < n; i++)
        {
            int index = i;
            HorizontalSelector.Item item = new HorizontalSelector.Item { itemTitle = i.ToString() };
            if (choose != null)
            {
                item.onValueChanged.AddListener(() => choose(index));
            }
            selector.itemList.Add(item);
        }
    }

    public static void Range(SliderManager slider, float min, float max)
    {
        slider.mainSlider.minValue = min;
        slider.mainSlider.maxValue = max;
    }
}
