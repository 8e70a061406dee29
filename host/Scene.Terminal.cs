// Scene data for the terminal, chat and recorder: the chat endpoint on loopback, the item groups the
// edition switches, and the recorder's tips and recording indicator hidden until used.
using System.Reflection;
using UnityEngine;

public static partial class SceneBuilder
{
    /// <summary>Where the scene's OpenAIClient posts: the `chat` peer started by hand on port 8030.</summary>
    public const string ChatUrl = "http://127.0.0.1:8030/v1/chat/completions";

    static partial void SceneTerminal()
    {
        typeof(OpenAIClient).GetField("apiUrl", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(Get<OpenAIClient>(), ChatUrl);

        // The groups of items that Set_AIFunctions and Set_MarketingFunctions show and hide.
        EditionController edition = Get<EditionController>();
        Transform ai = Child("AIItems", edition.transform);
        Transform marketing = Child("MarketingItems", edition.transform);
        Children(ai, 2, "AIItem");
        Children(marketing, 2, "MarketingItem");
        for (int i = 0; i < 2; i++)
        {
            edition.IndependentItems_AI.Add(ai.GetChild(i).gameObject);
            edition.IndependentItems_Marketing.Add(marketing.GetChild(i).gameObject);
        }

        // The recorder's ffmpeg tips show only after UI_CheckFFmpeg; the recording indicator fades in.
        Recorder recorder = Get<Recorder>();
        recorder.NoFFmpegTip.SetActive(false);
        recorder.DownloadTip.SetActive(false);
        recorder.ProgressTip.gameObject.SetActive(false);
        recorder.RecordingAnime.alpha = 0f;
    }
}
