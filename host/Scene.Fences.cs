// The scene data of the electronic fences (ElectronicFenceGenerator): the fence and fence-point
// prefabs with the children the code looks up, the ground the points are drawn on (layer
// ElectronicFencePlane), and the Region panel with its tab, buttons, name field and switches.
using System;
using Michsky.UI.Shift;
using RTEditor;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VolumetricLines;

public static partial class SceneBuilder
{
    static partial void SceneFences()
    {
        ElectronicFenceGenerator generator = Get<ElectronicFenceGenerator>();
        generator.UseMeshBasePlane = true;
        generator.UseLaserFrame = true;

        GameObject Make(Transform parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        // The fence: child 0 the drawer (its children become the points), child 1 the name label.
        // The wireframe starts switched off; the drawer switches it on and makes its object.
        UnityEngine.Object.DestroyImmediate(generator.ElectronicFencePrefeb);
        GameObject fence = Prefab("ElectronicFence");
        GameObject drawer = Make(fence.transform, "Drawer", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider),
            typeof(ElectronicFenceDrawer), typeof(WireframeShader));
        drawer.GetComponent<ElectronicFenceDrawer>().material = new Material(Shader.Find("Standard"));
        WireframeShader wireframe = drawer.GetComponent<WireframeShader>();
        wireframe.wireframeMaterial = new Material(Shader.Find("Wireframe"));
        wireframe.enabled = false;
        Make(fence.transform, "Info", typeof(TextMeshPro));
        generator.ElectronicFencePrefeb = fence;

        // A fence point: selectable by the runtime editor (tag read by Global's selection handler);
        // child 0/0 its label, child 1 the wall to the next point, child 2 the laser line.
        UnityEngine.Object.DestroyImmediate(generator.EFPointPrefeb);
        GameObject point = Prefab("EFPoint", typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider),
            typeof(MyRTEditorEventListener));
        point.tag = "ElectronicFenceSelectedObjects";
        Make(Make(point.transform, "Label").transform, "Text", typeof(TextMeshPro));
        Make(point.transform, "EFWall", typeof(MeshFilter), typeof(MeshRenderer));
        Make(point.transform, "Laser", typeof(MeshRenderer), typeof(VolumetricLineBehavior)).SetActive(false);
        generator.EFPointPrefeb = point;

        // The ground the points are drawn on.
        GameObject plane = new GameObject("ElectronicFencePlane", typeof(BoxCollider));
        Objects[plane.name] = plane;
        plane.layer = LayerMask.NameToLayer("ElectronicFencePlane");
        plane.GetComponent<BoxCollider>().size = new Vector3(2000f, 0f, 2000f);

        // The Region panel: closed at start, and the runtime editor with it.
        Transform canvas = Objects["ShiftCanvas"].transform;
        FriendsPanelManager panel = Make(canvas, "RegionPanel", typeof(RectTransform), typeof(FriendsPanelManager))
            .GetComponent<FriendsPanelManager>();
        Objects["RegionPanel"] = panel.gameObject;
        Get<RuntimeEditorApplication>().enabled = false;

        Button Click(Transform parent, string name, UnityAction onClick)
        {
            Button button = Make(parent, name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        SwitchManager Switch(string name, bool isOn, UnityAction<bool> flip)
        {
            SwitchManager sm = Make(panel.transform, name, typeof(RectTransform), typeof(Animator), typeof(SwitchManager))
                .GetComponent<SwitchManager>();
            sm.isOn = isOn;
            sm.OnEvents.AddListener(() => flip(true));
            sm.OffEvents.AddListener(() => flip(false));
            return sm;
        }

        Button tab = Click(canvas, "RegionTab", panel.AnimateWindow);
        tab.onClick.AddListener(() =>
        {
            if (panel.isOn)
            {
                PanelState.Instance.OpenFunctionPanel(PanelState.FunctionPanels.Region);
            }
            else if (PanelState.Instance.IsPanelOpened(PanelState.FunctionPanels.Region))
            {
                PanelState.Instance.OpenFunction("");
            }
        });
        tab.onClick.AddListener(() => generator.Btn_EnableREA(panel));

        Click(panel.transform, "AddFence", generator.Btn_AddNewElectronicFence);
        Click(panel.transform, "DeleteLastPoint", generator.Btn_DeleteLastFencePoint);
        Click(panel.transform, "DeleteFence", generator.Btn_DeleteCurrentElectronicFence);

        // The name field: finishing an edit renames the fence being edited, or asks for a name.
        TMP_InputField nameField = generator.UI_ReNameElectronicFence;
        nameField.transform.SetParent(panel.transform, false);
        nameField.onEndEdit.AddListener(_ => generator.Btn_UpdateEFNameByUI());
        nameField.onEndEdit.AddListener(_ => generator.Btn_EFNameDontNull());

        Switch("WallsSwitch", true, generator.Switch_WallsEffect);
        Switch("PointsSwitch", true, generator.Switch_PointsEffect);
        Switch("PointCloudModeSwitch", false, generator.Switch_PointGenerateMode);
    }
}
