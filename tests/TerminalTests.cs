// J14 terminal commands typed as a user would, J15 the chat gate and OpenAIClient against the `chat`
// peer, J23 the .NET check.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using CommandTerminal;
using Peers;
using UnityEngine;
using Xunit;

public class TerminalTests
{
    // The lines typed, one after another; returns what the terminal logged meanwhile (not the typed lines).
    static string[] Typed(params string[] lines)
    {
        // Counting first means only logs added by these lines are returned. The filter below drops
        // the echoed Input entries.
        int before = Terminal.Buffer.Logs.Count;
        foreach (string line in lines)
        {
            Terminal.SubmitLine(line);
        }
        return Terminal.Buffer.Logs.Skip(before).Where(l => l.type != TerminalLogType.Input).Select(l => l.message).ToArray();
    }

    [Fact]
    public void EveryCommandReachesWhatItNames()
    {
        Scene.Start();
        EditionController edition = EditionController.Instance;
        PlayerPrefs.SetInt("ColorMode", 2);
        // A drawn frame of three points for Get_CurrentPoints.
        float[] xyzr = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        // Twelve floats are three points of four values each; BlockCopy copies their 48 raw bytes.
        byte[] bytes = new byte[xyzr.Length * 4];
        Buffer.BlockCopy(xyzr, 0, bytes, 0, bytes.Length);
        PointCloud.Instance.LoadMeshFromWSWithTopic(bytes, bytes.Length, null, 0, 0, 0, 7, null, false, null, 0);

        // Order matters: Admin_ClearPlayerPrefs runs after ColorMode was set above, which is why
        // the key is gone afterwards.
        string[] log = Typed("Set_Complexity 2", "Set_UsePluto true", "Set_BBoxWireframeHDR 3.5",
            "Set_UntrackedBBoxHDR 1.5", "Set_AIFunctions false", "Set_MarketingFunctions 0", "Set_DoNotResetPose 1",
            "Set_CameraFusionTask true", "Set_RELOptimization", "Get_CurrentPoints", "Admin_ClearPlayerPrefs",
            "Admin_RecordSDKLog 1", "Admin_GetUIHierarchy", ".net", "get_pcd");

        Assert.DoesNotContain(log, l => l.StartsWith("Error"));
        Assert.Equal(2, edition.CurrentComplexity);
        Assert.True(Global.Instance.IsPluto);
        Assert.Equal(3.5f, Global.Instance.BBoxWireframeHDR);
        Assert.Equal(1.5f, Global.Instance.UntrackedBBoxHDR);
        // "false" and "0" are both accepted, and every AI and marketing item ends up inactive.
        Assert.All(edition.IndependentItems_AI.Concat(edition.IndependentItems_Marketing), go => Assert.False(go.activeSelf));
        Assert.True(LocalDataController.Instance.DoNotResetPose);
        Assert.True(DataOptimization.Instance.EnableOptimization);
        string csv = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CurrentPoints")).Single();
        string[] rows = File.ReadAllLines(csv);
        // Four rows: one before the three points. rows[2] is the second point 5,6,7,8 after two
        // leading columns.
        Assert.Equal(4, rows.Length);
        Assert.StartsWith("7,0,5,6,7,8,", rows[2]);
        Assert.False(PlayerPrefs.HasKey("ColorMode"));
        Assert.Contains("All PlayerPrefs cleared.", log);
        Assert.True(UDPClient.Instance.RecordLogMsg);
        Assert.True(AdminTools.Instance.EnableGetUIHierarchy);
        Assert.Contains("Enable Get UI Hierarchy True", log);
        // ".NET version: " is 14 characters, so the length check proves that something follows the
        // prefix.
        Assert.Contains(log, l => l.StartsWith(".NET version: ") && l.Length > 14);
        Assert.Contains(".NET is installed on this system.", log);
        Assert.Contains(log, l => l.StartsWith("get_pcd is not installed"));
    }

    [Fact]
    public void ArgumentsOutsideTheRulesAreRefused()
    {
        Scene.Start();
        // Each line breaks one rule: an extra argument, index 7, value 9 above 5, value 2, a
        // missing argument, a non-bool, an argument where none is taken, and a missing argument
        // again.
        string[] log = Typed("Set_Complexity 2 3", "Set_Complexity 7", "Set_BBoxWireframeHDR 9", "Admin_RecordSDKLog 2",
            "Admin_RecordSDKLog", "Set_UsePluto maybe", "Set_RELOptimization now", "Set_Complexity");

        Assert.Equal(new[]
        {
            "Error: Set_Complexity takes at most 1 argument",
            "Invalid complexity index. Must be between 0 and 3.",
            "Invalid value. Must be between 0 and 5.",
            "Invalid SDKLog value. Must be between 0 or 1.",
            "Error: Admin_RecordSDKLog requires at least 1 argument",
            "Error: Incorrect type for maybe, expected <bool>",
            "Error: Set_RELOptimization takes no arguments",
            "Error: Set_Complexity requires at least 1 argument",
        }, log);
        // Refused lines leave the starting values untouched; 2.4 is the starting wireframe HDR.
        Assert.Equal(0, EditionController.Instance.CurrentComplexity);
        Assert.Equal(2.4f, Global.Instance.BBoxWireframeHDR);
        Assert.False(Global.Instance.IsPluto);
        Assert.False(DataOptimization.Instance.EnableOptimization);
        Assert.False(UDPClient.Instance.RecordLogMsg);
    }

    [Fact]
    public void ChatGateRefuses()
    {
        using ChatPeer chat = new ChatPeer(0);
        Scene.Start();
        // Requests go to the peer instead of the configured endpoint.
        SetApiUrl(chat.Url);

        string[] log = Typed("Chat_GetPermission secret", "Chat hello there");

        Assert.Contains("Wrong Password!", log);
        Assert.Contains("No permission to use chat with metaview", log);
        // A wrong password leaves the key empty, and no request reaches the peer.
        Assert.Equal("", OpenAIClient.Instance.apiKey);
        Assert.Empty(chat.Requests);
    }

    [Fact]
    public void PostMsgGetsTheReplyAndKeepsTheContext()
    {
        using ChatPeer chat = new ChatPeer(0);
        Scene.Start();
        SetApiUrl(chat.Url);
        OpenAIClient client = OpenAIClient.Instance;
        client.apiKey = "test-key";

        string reply = null;
        client.PostMsg("hello", r => reply = r);
        Assert.True(Scene.Until(() => reply != null));
        // "2 messages" counts the system prompt and the first user message.
        Assert.Matches("^Reply to: .*hello.* \\(2 messages\\)$", reply);
        reply = null;
        client.PostMsg("again", r => reply = r);
        Assert.True(Scene.Until(() => reply != null));
        // Four messages: system, the first exchange and the new user message. The context then
        // grows to five with this reply.
        Assert.Matches("^Reply to: .*again.* \\(4 messages\\)$", reply);

        Assert.Equal(new[] { "system", "user", "assistant", "user", "assistant" }, client.ContextList.Select(m => m.role));
        Assert.Equal(reply, client.ContextList[4].content);
        JsonNode first = JsonNode.Parse(chat.Requests.First());
        Assert.Equal("gpt-4o", (string)first["model"]);
        // The temperature is compared to three decimal places.
        Assert.Equal(0.7, (double)first["temperature"], 3);
        Assert.Contains("hello", (string)first["messages"][1]["content"]);

        // Typed lines keep the spaces between their words; the context keeps its system prompt and
        // sheds its oldest exchanges.
        for (int i = 2; i < 10; i++)
        {
            // Until waits for the assistant reply before the next line is typed, so exchanges
            // never overlap.
            Typed("Chat hello there " + i);
            Assert.True(Scene.Until(() => client.ContextList.Last().role == "assistant"));
        }
        Assert.Contains(client.ContextList, m => m.content.Contains("：hello there 9 "));
        Assert.Equal("system", client.ContextList[0].role);
        // Eight more exchanges would give 21 entries; 18 shows that the oldest were shed while the
        // system prompt stayed first.
        Assert.Equal(18, client.ContextList.Count);
    }

    [Fact]
    public void RefusedRequestReportsItsError()
    {
        using ChatPeer chat = new ChatPeer(0);
        Scene.Start();
        SetApiUrl(chat.Url);
        OpenAIClient client = OpenAIClient.Instance;

        bool called = false;
        client.PostMsg("hello", r => called = true);

        // No key is set, so the peer refuses. The error is logged, the callback never runs and the
        // context keeps only system and user.
        Assert.True(Scene.Until(() => Terminal.Buffer.Logs.Any(l => l.type == TerminalLogType.Error && l.message.Contains("API key"))));
        Assert.False(called);
        Assert.Equal(new[] { "system", "user" }, client.ContextList.Select(m => m.role));
    }

    static void SetApiUrl(string url)
    {
        // apiUrl is a private instance field; if it is renamed, GetField returns null and SetValue
        // throws.
        typeof(OpenAIClient).GetField("apiUrl", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(OpenAIClient.Instance, url);
    }
}
