// The scene data of the view settings, the focus and the camera views: the settings widgets wired to
// Global's handlers (colour, render and anti-aliasing selectors, the gradient and font-size dropdowns,
// the sliders, the grid toggle, the sky toggle), the main camera's start focal point and clear flags,
// and the direction marker (its camera under the main camera, the axes and the centre on the
// DirectionMarker layer, the three LiDAR models, the typed-coordinate fields).
using System;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void SceneView()
    {
        GlobalRef gr = Get<GlobalRef>();
        Global global = Get<Global>();

        // Selectors: item i chooses mode i.
        for (int i = 0; i < gr.ColorModeSelector.itemList.Count; i++)
        {
            int mode = i;
            gr.ColorModeSelector.itemList[i].onValueChanged.AddListener(() => global.Color_ChangeColorMode(mode));
        }
        for (int i = 0; i < gr.RenderModeSelector.itemList.Count; i++)
        {
            int mode = i;
            gr.RenderModeSelector.itemList[i].onValueChanged.AddListener(() => global.Color_ChangeRenderMode(mode));
        }
        for (int i = 0; i < gr.AntiAliasingSelector.itemList.Count; i++)
        {
            int mode = i;
            gr.AntiAliasingSelector.itemList[i].onValueChanged.AddListener(() => global.Advanced_AntiAliasing(mode));
        }

        // Dropdowns: the gradient chosen for slot 0; the label font sizes (13, Global's size table).
        foreach (CustomDropdown.Item item in gr.Mode_FixedMulticolor.dropdownItems)
        {
            item.OnItemSelection.AddListener(() => global.Color_ChangeTextureByDropDown(0));
        }
        for (int i = gr.FontSizeDropdown.dropdownItems.Count; i < 13; i++)
        {
            CustomDropdown.Item item = new CustomDropdown.Item { itemName = i.ToString() };
            item.OnItemSelection.AddListener(() => global.Label_ChangeFontSize(gr.FontSizeDropdown));
            gr.FontSizeDropdown.dropdownItems.Add(item);
        }

        // Sliders: a value change applies; the end of a drag (EndDrag_*, Color_SetRangeLimit(),
        // Color_SetDistanceLimit(), Color_SetBGIntensity()) saves.
        gr.PixelSizeSlider.mainSlider.onValueChanged.AddListener(v => global.Color_ChangePixelSize());
        gr.DynamicPointsDecaySlider.mainSlider.onValueChanged.AddListener(v => global.Advanced_DynamicPointsDecay());
        gr.StaticPointsDecaySlider.mainSlider.onValueChanged.AddListener(v => global.Advanced_StaticPointsDecay());
        gr.IntensityRangeLimitSlider.mainSlider.onValueChanged.AddListener(v => global.Color_SetRangeLimit(gr.IntensityRangeLimitSlider));
        gr.DistanceRangeLimitSlider.mainSlider.onValueChanged.AddListener(v => global.Color_SetDistanceLimit(gr.DistanceRangeLimitSlider));
        gr.BGIntensitySlider.mainSlider.onValueChanged.AddListener(v => global.Color_SetBGIntensity(gr.BGIntensitySlider));
        // The single colour: one of the 30 pure colours, for slot 0.
        gr.Mode_FixedSingleColor.minValue = 0;
        gr.Mode_FixedSingleColor.maxValue = global.PureColors.Length - 1;
        gr.Mode_FixedSingleColor.wholeNumbers = true;
        gr.Mode_FixedSingleColor.onValueChanged.AddListener(v => global.Color_ChangePureColor(0));

        // Colour mode 2's custom gradients: one placeholder (black to white), one selector item each.
        ColorManager colors = Get<ColorManager>();
        Gradient gradient = new Gradient();
        gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        colors.CustomGradients.Add(gradient);
        Items(gr.Mode_CustomGradient, colors.CustomGradients.Count, colors.Color_ChangeCustomGradient);

        gr.GridSwitch.onValueChanged.AddListener(v => global.Grid_ShowAndCloseGrid(gr.GridSwitch));

        // The sky toggle of the settings panel.
        SkyNaturalization sky = Get<SkyNaturalization>();
        Toggle skySwitch = new GameObject("SkySwitch", typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
        skySwitch.transform.SetParent(sky.transform, false);
        skySwitch.onValueChanged.AddListener(global.Advanced_SwitchSkyNaturalization);
        skySwitch.onValueChanged.AddListener(sky.SwitchSky);

        // The main camera starts at the origin looking along +z at a focal point 10 m ahead, the sky
        // off (a plain background, whose grey the settings choose).
        Camera main = Objects["Main Camera"].GetComponent<Camera>();
        main.clearFlags = CameraClearFlags.SolidColor;
        main.GetComponent<CameraRViz>().focalPoint = new Vector3(0, 0, 10);

        DirectionMarkerScene(main.transform);
    }

    static void DirectionMarkerScene(Transform main)
    {
        DirectionMarker dm = Get<DirectionMarker>();
        int layer = LayerMask.NameToLayer("DirectionMarker");

        // The marker camera turns with the main camera and sees only the marker, which sits in front
        // of it near the bottom of the view (where AdjustMarkerByFOV puts it at 60 degrees).
        Camera markerCamera = new GameObject("MarkerCamera", typeof(Camera)).GetComponent<Camera>();
        dm.MarkerCamera = markerCamera;
        markerCamera.transform.SetParent(main, false);
        markerCamera.cullingMask = 1 << layer;
        markerCamera.clearFlags = CameraClearFlags.Depth;
        markerCamera.depth = 1;
        markerCamera.nearClipPlane = 0.01f;
        dm.transform.SetParent(markerCamera.transform, false);
        dm.transform.localPosition = new Vector3(0, -0.18f, 0.36f);
        dm.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        dm.gameObject.layer = layer;

        dm.AxisUp = Color.green;
        dm.AxisRight = Color.red;
        dm.AxisFront = Color.blue;
        dm.AxisHover = Color.yellow;
        dm.LiDAR_Main_Origin = Color.white;
        dm.LiDAR_Main_Hover = Color.yellow;

        // The axes, found by name: a box from 0.5 to 1.5 along each.
        void Axis(MeshRenderer mesh, string name, Vector3 direction)
        {
            mesh.name = name;
            mesh.gameObject.layer = layer;
            mesh.sharedMaterial = new Material(Shader.Find("Standard"));
            BoxCollider box = mesh.gameObject.AddComponent<BoxCollider>();
            box.center = direction;
            box.size = Vector3.one * 0.2f + direction * 0.8f;
        }
        Axis(dm.AxisUpMesh, "AxisUp", Vector3.up);
        Axis(dm.AxisRightMesh, "AxisRight", Vector3.right);
        Axis(dm.AxisFrontMesh, "AxisFront", Vector3.forward);

        // The centre, found by name; the LiDAR model shown in it is one of three, each under its own
        // parent. The Falcon's body is material 1 (material 0 its glass).
        GameObject centre = dm.LiDAR_Main.gameObject;
        centre.name = "LiDAR_Main";
        centre.layer = layer;
        centre.AddComponent<SphereCollider>().radius = 0.3f;
        void Model(MeshRenderer mesh, string name, int materials, bool shown)
        {
            GameObject parent = new GameObject(name);
            parent.transform.SetParent(dm.transform, false);
            parent.layer = layer;
            mesh.transform.SetParent(parent.transform, false);
            mesh.gameObject.layer = layer;
            Material[] m = new Material[materials];
            for (int i = 0; i < materials; i++)
            {
                m[i] = new Material(Shader.Find("Standard"));
            }
            mesh.sharedMaterials = m;
            parent.SetActive(shown);
        }
        Model(dm.LiDAR_Falcon, "Falcon", 2, true);
        Model(dm.LiDAR_Robin_W, "Robin_W", 1, false);
        Model(dm.LiDAR_Robin_E, "Robin_E", 1, false);
        dm.LiDAR_Main = dm.LiDAR_Falcon;

        // The camera panel opened from the centre: typed coordinates, found by field name.
        foreach ((TMP_InputField field, string name) in new[] { (dm.PosX, "RelativeXPInputField"), (dm.PosY, "RelativeYPInputField"), (dm.PosZ, "RelativeZPInputField") })
        {
            field.name = name;
            TMP_InputField f = field;
            f.onEndEdit.AddListener(_ => dm.UpdateCamPosition(f));
        }
    }
}
