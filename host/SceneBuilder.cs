// The host's scene: what the Unity editor's scene file holds for this program, built in code. One
// GameObject per scene object with the program's components, inspector fields wired before the
// first Awake, prefabs kept under an inactive holder. Tests build the very same scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class SceneBuilder
{
    // Scene objects in hierarchy order (Awake order): the settings and the registry wake first.
    static readonly Type[] SceneComponents =
    {
        typeof(SysConfig), typeof(GlobalRef), typeof(EditionController),
        typeof(MultiLanguage), typeof(PanelState), typeof(ColorManager), typeof(PointCloud),
        typeof(MeshesManager), typeof(PointCloudFilter), typeof(BoundingBoxesManager), typeof(DataMonitor),
        typeof(Global), typeof(UDPClient), typeof(LidarController), typeof(lordalio.LocalDataPlayer),
        typeof(LocalDataController), typeof(LocalDataConverterUIController),
        typeof(BestHTTP.Examples.Websockets.ws_script), typeof(BestHTTP.Examples.Websockets.WebConnection),
        typeof(ElectronicFenceGenerator), typeof(DirectorCuts), typeof(DirectionMarker), typeof(SuperSlowMotion),
        typeof(Recorder), typeof(OpenAIClient), typeof(DebugMode), typeof(DetailsPanel), typeof(AdminTools),
        typeof(DataOptimization), typeof(SkyNaturalization), typeof(CamViewConfig), typeof(LabelInfomation),
        typeof(SubCanvasController), typeof(TextsManager), typeof(ShowIntensityValue),
        typeof(DilateQuantification), typeof(PointsRotater), typeof(InitializeCarsMesh),
        typeof(ConnectionDiagnostic), typeof(RecordPcap), typeof(RegisterMyCommand), typeof(CheckDotNet),
        typeof(BannerController), typeof(MetaviewTutorials), typeof(TutorialsMessages), typeof(SDKDetails),
        typeof(Velnovik_Cali), typeof(Michsky.UI.Shift.CanvasManager),
        typeof(RTEditor.EditorObjectSelection), typeof(RTEditor.EditorGizmoSystem),
        typeof(RTEditor.RuntimeEditorApplication), typeof(CommandTerminal.Terminal), typeof(EventSystem),
    };

    // Concrete types for fields declared with an abstract type.
    static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>
    {
        { typeof(Behaviour), typeof(Camera) },
        { typeof(Renderer), typeof(MeshRenderer) },
        { typeof(Collider), typeof(BoxCollider) },
        { typeof(TMPro.TMP_Text), typeof(TMPro.TextMeshProUGUI) },
        { typeof(UnityEngine.UI.Graphic), typeof(UnityEngine.UI.Image) },
        { typeof(UnityEngine.UI.MaskableGraphic), typeof(UnityEngine.UI.Image) },
    };

    static readonly Dictionary<Type, Component> Singletons = new Dictionary<Type, Component>();
    static Transform prefabs;

    /// <summary>The scene's root objects by name, for tests.</summary>
    public static readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

    /// <summary>Builds the scene, wired and inactive; Engine.Activate() makes it live.</summary>
    public static void Build()
    {
        Singletons.Clear();
        Objects.Clear();
        prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameObject camera = Root("Main Camera", typeof(Camera), typeof(MouseRViz), typeof(CameraRViz));
        camera.tag = "MainCamera";
        Root("ShiftCanvas", typeof(RectTransform));
        foreach (Type t in SceneComponents)
        {
            Root(t.Name, t);
        }
        foreach (Component c in Singletons.Values.ToList())
        {
            Wire(c, 0);
        }
        Common();
        ScenePlayback();
        SceneLive();
        SceneControl();
        SceneView();
        ScenePanels();
        SceneFences();
        ScenePaths();
        SceneTerminal();
    }

    // Each job area's own scene data, in host/Scene.<Area>.cs.
    static partial void ScenePlayback();
    static partial void SceneLive();
    static partial void SceneControl();
    static partial void SceneView();
    static partial void ScenePanels();
    static partial void SceneFences();
    static partial void ScenePaths();
    static partial void SceneTerminal();

    /// <summary>The scene's component of type T.</summary>
    public static T Get<T>() where T : Component
    {
        return (T)Singletons[typeof(T)];
    }

    /// <summary>Gives t at least n children named name0, name1, ..., each with the components given.</summary>
    public static void Children(Transform t, int n, string name, params Type[] components)
    {
        for (int i = t.childCount; i < n; i++)
        {
            GameObject go = new GameObject(name + i, components);
            go.transform.SetParent(t, false);
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is Transform))
                {
                    Wire(c, 1);
                }
            }
        }
    }

    /// <summary>A prefab: an active object kept under the inactive holder, wired like a scene object.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(prefabs, false);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (!(c is Transform))
            {
                Wire(c, 1);
            }
        }
        return go;
    }

    /// <summary>Blank placeholder art (the project's textures are not here).</summary>
    public static Texture2D Blank(int width, int height)
    {
        return new Texture2D(width, height);
    }

    static GameObject Root(string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        Objects[name] = go;
        foreach (Component c in go.GetComponents<Component>())
        {
            if (!(c is Transform))
            {
                Singletons[c.GetType()] = c;
            }
        }
        return go;
    }

    /// <summary>
    /// Gives every empty inspector field (public or [SerializeField]) of an object reference type an
    /// object of that type: the scene's own component where there is one, else a child object.
    /// </summary>
    static void Wire(Component owner, int depth)
    {
        for (Type t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector)) || f.IsInitOnly)
                {
                    continue;
                }
                if (f.GetValue(owner) is UnityEngine.Object current && current != null)
                {
                    continue;
                }
                object value = Make(f.FieldType, f.Name, owner.transform, depth);
                if (value != null)
                {
                    f.SetValue(owner, value);
                }
            }
        }
    }

    static object Make(Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(GameObject))
        {
            return Child(name, parent).gameObject;
        }
        if (type == typeof(Transform))
        {
            return Child(name, parent);
        }
        if (type == typeof(RectTransform))
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.transform;
        }
        if (type == typeof(Material))
        {
            return new Material(Shader.Find("Standard"));
        }
        if (type == typeof(Texture2D) || type == typeof(Texture))
        {
            return new Texture2D(2, 2);
        }
        if (type == typeof(Sprite))
        {
            return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        }
        if (type == typeof(Mesh))
        {
            return new Mesh();
        }
        if (!typeof(Component).IsAssignableFrom(type))
        {
            return null;
        }
        if (Singletons.TryGetValue(type, out Component single))
        {
            return single;
        }
        if (Concrete.TryGetValue(type, out Type concrete))
        {
            type = concrete;
        }
        if (type.IsAbstract || depth > 3)
        {
            return null;
        }
        Transform child = Child(name, parent);
        Component c = child.gameObject.AddComponent(type);
        Wire(c, depth + 1);
        return c;
    }

    static Transform Child(string name, Transform parent)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }
}
