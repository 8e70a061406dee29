// The scene data of the local data player: the player's buttons wired to their handlers, the text
// that shows the chosen folder, the progress slider's whole-number range, the Apollo box switch and
// the bounding-box prefab.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void ScenePlayback()
    {
        LocalDataController controller = Get<LocalDataController>();
        lordalio.LocalDataPlayer player = Get<lordalio.LocalDataPlayer>();

        // The folder text lives in the serializable details block, which the wiring does not reach.
        GameObject folder = new GameObject("PointCloudFilePath", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI));
        folder.transform.SetParent(controller.transform, false);
        controller.selectedPointCloudFileDetails.PointCloudFilePath = folder.GetComponent<TMPro.TextMeshProUGUI>();

        player.Slider_DataPlayer.mainSlider.wholeNumbers = true;
        Range(player.Slider_DataPlayer, 1, 1);

        PlaybackButton(controller.transform, "OpenFileButton", controller.UI_OpenLocalFile);
        PlaybackButton(controller.transform, "PlayPauseButton", player.Player_PlayPause);
        PlaybackButton(controller.transform, "StopButton", player.Player_StopPlay);
        PlaybackButton(controller.transform, "PreviousFrameButton", player.Player_PreviousFrame);
        PlaybackButton(controller.transform, "NextFrameButton", player.Player_NextFrame);
        PlaybackButton(controller.transform, "OutputSinglePCDButton", player.Player_OutputSinglePCD);
        foreach (float speed in new[] { 0.5f, 1f, 1.5f, 2f, 4f })
        {
            PlaybackButton(controller.transform, "PlaySpeed" + speed + "xButton", () => controller.Player_ChangePlaySpeed(speed));
        }

        // Apollo records: the box switch sits with the channel settings behind the Apollo button;
        // the probe counts frames per point-cloud channel into the inspector's array.
        PlaybackButton(controller.ApolloButton.transform, "ShowBoxesButton", player.ChangeBoxFrameState);
        player.apolloChannelFrameCountArr = new int[16];

        // The bounding-box prefab: the box's renderer and its wireframe as child 0.
        BoundingBoxesManager boxes = Get<BoundingBoxesManager>();
        if (boxes.TypeMeshPrefabs.Count == 0)
        {
            GameObject box = Prefab("BoundingBox", typeof(MeshFilter), typeof(MeshRenderer));
            GameObject wireframe = new GameObject("Wireframe", typeof(MeshFilter), typeof(MeshRenderer));
            wireframe.transform.SetParent(box.transform, false);
            box.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            wireframe.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            boxes.TypeMeshPrefabs.Add(box);
        }
    }

    static void PlaybackButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Button));
        go.transform.SetParent(parent, false);
        go.GetComponent<Button>().onClick.AddListener(onClick);
    }
}
