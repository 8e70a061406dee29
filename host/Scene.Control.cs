// The scene data of the LiDAR control panel (LidarController, J06): the mode dropdowns and their items, the
// ROI fields, the command tool's list and address fields, the manual capture's format and folder lists,
// the network switch's events, and the colour selector the reflectance check sets.
using System;
using Michsky.UI.ModernUIPack;
using UnityEngine;

public static partial class SceneBuilder
{
    static partial void SceneControl()
    {
        LidarController lc = Get<LidarController>();
        GlobalRef gr = Get<GlobalRef>();

        // Mode dropdowns: choosing item i sends mode i (item 0 "None" is refused by the handler).
        ControlDropdown(lc.WorkModeDropdown, lc.SendWorkMode, "None", "Sleep", "Standby", "Normal", "ShortRange", "Calibration", "Protection", "Quiet");
        ControlDropdown(lc.ReflectanceDropdown, lc.SendReflectance, "None", "Intensity", "Reflectivity");
        ControlDropdown(lc.ReturnModeDropdown, lc.SendReturnMode, "None", "Single", "Strongest", "Strongest & Furthest");

        // The ROI angle fields send when editing ends.
        lc.H_Angle_IPF.onEndEdit.AddListener(_ => lc.SendROI(true));
        lc.V_Angle_IPF.onEndEdit.AddListener(_ => lc.SendROI(false));

        // Command tool: picking a command (Common lists them all) switches the tool; the address fields
        // point at this machine. The parameter fields sit in their own rows, which the tool hides.
        foreach (CustomDropdown.Item item in lc.LiDARCURLDropDown.dropdownItems)
        {
            item.OnItemSelection.AddListener(lc.UI_ChangeTool);
        }
        lc.SourceLiDARIP.text = "127.0.0.1";
        lc.SourceLiDARPort.text = "8010";
        foreach (Component field in new Component[] { lc.Parameter, lc.ParameterTips })
        {
            Transform row = new GameObject(field.gameObject.name + "Row", typeof(RectTransform)).transform;
            row.SetParent(lc.transform, false);
            field.transform.SetParent(row, false);
        }

        // Manual capture: the format list (the device's capture types) and the folder list.
        lc.SaveFormatDropdown = lc.FileFormatDropdown.gameObject;
        ControlDropdown(lc.FileFormatDropdown, lc.SetRecordingFormat, "pcd", "pcd_binary", "beltarix_pc", "beltarix_pc_xyz", "beltarix_raw", "beltarix_raw_raw", "png", "bag", "csv", "yaml");
        ControlDropdown(lc.FilePathDropdown, lc.SetSavePath, "Desktop", "StreamingAssets", "Program folder", "Custom");

        // The reflectance check sets the scene's render-mode selector.
        lc.RenderModeSelector = gr.RenderModeSelector;

        // The network switch turns the live source on (then reads the device state once) and off.
        gr.NetSwitch.OnEvents.AddListener(() => BestHTTP.Examples.Websockets.ws_script.Instance.EnableLiDARConnection(true));
        gr.NetSwitch.OnEvents.AddListener(lc.CheckAndUpdateOnceLidarState);
        gr.NetSwitch.OffEvents.AddListener(() => BestHTTP.Examples.Websockets.ws_script.Instance.EnableLiDARConnection(false));
    }

    /// <summary>Gives a dropdown these items; choosing item i runs choose(i).</summary>
    static void ControlDropdown(CustomDropdown dropdown, Action<int> choose, params string[] names)
    {
        for (int i = dropdown.dropdownItems.Count; i < names.Length; i++)
        {
            int index = i;
            CustomDropdown.Item item = new CustomDropdown.Item { itemName = names[i] };
            item.OnItemSelection.AddListener(() => choose(index));
            dropdown.dropdownItems.Add(item);
        }
    }
}
