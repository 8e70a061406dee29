// The scene data of the live LiDAR jobs (J04, J05, J25, J26): the main network panel's address,
// buffer and web-source fields with their handlers, the net type selector, the fusion panel of
// LiDARs A-D (address, topic and limit fields named as UDPClient looks them up, switches NetSwitchA..D
// three levels under a CanvasGroup, block buttons of B-D, the pause button), the SDK recording's format
// list, unit and name fields and record button, and the password window's field and buttons.
// (The main network switch's events are in Scene.Control.cs.)
using System;
using Michsky.UI.ModernUIPack;
using Michsky.UI.Shift;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void SceneLive()
    {
        GlobalRef gr = Get<GlobalRef>();
        Global global = Get<Global>();
        UDPClient udp = Get<UDPClient>();
        LidarController lc = Get<LidarController>();

        // Main network panel: each field applies when its editing ends.
        gr.LiDARIPInputField.onEndEdit.AddListener(_ => global.Net_PointCloudIP());
        gr.LiDARPortInputField.onEndEdit.AddListener(_ => global.Net_PointCloudPort());
        gr.LiDARIPInputField_Secondary.onEndEdit.AddListener(_ => global.Net_PointCloudIP_Secondary());
        gr.LiDARPortInputField_Secondary.onEndEdit.AddListener(_ => global.Net_PointCloudPort_Secondary());
        gr.PointCloudBufferInputField.onEndEdit.AddListener(_ => global.Net_PointCloudBuffer());
        gr.ZalvitixIPInputField.onEndEdit.AddListener(_ => global.Net_ZalvitixIP());
        gr.ZalvitixPortInputField.onEndEdit.AddListener(_ => global.Net_ZalvitixPort());

        // Net type: 0 and 1 are the SDK's two protocols, 2 the WebSocket stream.
        HorizontalSelector netType = LiveChild<HorizontalSelector>("NetTypeSelector", gr.NetSwitch.transform.parent);
        Items(netType, 3, global.Net_SwitchNetType);

        // Fusion panel: one block per LiDAR.
        Transform fusion = LiveChild<RectTransform>("LiDARFusion", udp.transform);
        string[] ids = { "A", "B", "C", "D" };
        TMP_InputField[] ips = { gr.LiDARIP_A, gr.LiDARIP_B, gr.LiDARIP_C, gr.LiDARIP_D };
        TMP_InputField[] ports = { gr.LiDARPort_A, gr.LiDARPort_B, gr.LiDARPort_C, gr.LiDARPort_D };
        for (int i = 0; i < 4; i++)
        {
            int index = i;
            string id = ids[i];
            Transform block = LiveChild<CanvasGroup>("LiDAR" + id + "Block", fusion).transform;
            Transform row = LiveChild<RectTransform>("SwitchRow", block);
            Transform holder = LiveChild<RectTransform>("Switch", row);
            SwitchManager sm = LiveChild<SwitchManager>("NetSwitch" + id, holder);
            sm.OnEvents.AddListener(() => udp.UI_ConnectExtraLiDAR(sm));
            sm.OffEvents.AddListener(() => udp.UI_DisconnectExtraLiDAR(sm));

            TMP_InputField ip = ips[i], port = ports[i];
            ip.gameObject.name = "IPInputField" + id;
            port.gameObject.name = "PortInputField" + id;
            ip.onEndEdit.AddListener(_ => udp.UI_UpdateLiDARMessage(ip));
            port.onEndEdit.AddListener(_ => udp.UI_UpdateLiDARMessage(port));

            TMP_InputField topic = LiveChild<TMP_InputField>("LiDAR" + id + "Topic", block);
            topic.text = (101 + i).ToString();
            topic.onEndEdit.AddListener(_ => udp.UI_SetLiDARID(topic));
            TMP_InputField limit = LiveChild<TMP_InputField>("LiDAR" + id + "Limit", block);
            limit.onEndEdit.AddListener(_ => udp.UI_SetLiDARLimit(limit));
            LiveChild<Button>("MoreConfig" + id, block).onClick.AddListener(() => udp.UI_MoreConfig(index));
            if (i > 0)
            {
                Button blocker = LiveChild<Button>("LiDAR" + id + "BlockButton", block);
                blocker.onClick.AddListener(() => udp.UI_InitializeLiDARMessage(blocker.gameObject));
            }
        }
        Button pause = LiveChild<Button>("PauseButton", fusion);
        TextMeshProUGUI pauseLabel = LiveChild<TextMeshProUGUI>("Label", pause.transform);
        pause.onClick.AddListener(() => udp.Pause(pauseLabel));

        // SDK recording: its format list, the unit (seconds) and name fields, the record button.
        CustomDropdown sdkFormats = lc.SDKSaveFormatDropdown.AddComponent<CustomDropdown>();
        Wire(sdkFormats, 1);
        int[] formats = { 2, 3, 10 };
        string[] names = { "beltarix_pc", "beltarix_pc_xyz", "pcap" };
        for (int i = 0; i < formats.Length; i++)
        {
            int format = formats[i];
            CustomDropdown.Item item = new CustomDropdown.Item { itemName = names[i] };
            item.OnItemSelection.AddListener(() => lc.SetRecordingFormat(format));
            sdkFormats.dropdownItems.Add(item);
        }
        // The SDK recorder's format as the inspector holds it: the format the controller starts with.
        udp.recordDataType = RecordType.beltarix_pc;
        lc.RecordUnitIPF.onEndEdit.AddListener(_ => lc.SetRecordingUnit(lc.RecordUnitIPF));
        lc.FileNameIPF.onEndEdit.AddListener(_ => lc.SetFileName(lc.FileNameIPF));
        lc.RecordButton.gameObject.AddComponent<Button>().onClick.AddListener(lc.StartRecordingData);

        // Password window (modal window 8): the field, show/hide and confirm.
        ModalWindowManager passwordWindow = gr.ModalWindowsGroups.GetChild(8).GetComponent<ModalWindowManager>();
        gr.PWInputField.onEndEdit.AddListener(_ => global.PW_EnterPW());
        LiveChild<Button>("ShowPassword", passwordWindow.transform).onClick.AddListener(global.PW_ShowPW);
        LiveChild<Button>("HidePassword", passwordWindow.transform).onClick.AddListener(global.PW_HidePW);
        LiveChild<Button>("Confirm", passwordWindow.transform).onClick.AddListener(() => udp.ConfirmEnterPassword(passwordWindow));
        LiveChild<Button>("InstallTcpDump", passwordWindow.transform).onClick.AddListener(udp.InstallTcpDump);
    }

    /// <summary>A new child object named name with a component T, wired like a scene object.</summary>
    static T LiveChild<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name, typeof(T));
        go.transform.SetParent(parent, false);
        T c = go.GetComponent<T>();
        if (!(c is Transform))
        {
            Wire(c, 1);
        }
        return c;
    }
}
