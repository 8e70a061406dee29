/*
 * Checks how the host starts up. Program.Main runs console lines until "quit". Colour mode,
 * language and pixel size are restored from the settings file when standalone, or from PlayerPrefs
 * when not.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void HostRunsTypedLinesUntilQuit()
    {
        Engine.Reset();
        TextReader stdin = Console.In;
        // ".net" logs the version and "quit" ends Main's loop. The real stdin comes back in
        // finally even if Main throws.
        Console.SetIn(new StringReader(".net\nquit\n"));
        try
        {
            Program.Main(new string[0]);
        }
        finally
        {
            Console.SetIn(stdin);
        }
        Assert.True(Engine.QuitRequested);
        Assert.Contains(CommandTerminal.Terminal.Buffer.Logs, l => l.message.StartsWith(".NET version"));
    }

    [Fact]
    public void SettingsFileIsRestoredAtStart()
    {
        // Each "Name=value" replaces its line in the shipped settings; Language=2 is expected to
        // select Japanese.
        Scene.Start(false, "IsStandalone=1", "ColorMode=3", "Language=2", "PixelSize=5");
        Assert.Equal(3, Global.Instance.ColorMode);
        Assert.Equal(MultiLanguage.PresetLanguage.Japanese, MultiLanguage.Instance.CurrentLanguage);
        Assert.Equal(5f, GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
    }

    [Fact]
    public void PlayerPrefsAreRestoredWhenNotStandalone()
    {
        Scene.Start(false, "IsStandalone=0");
        PlayerPrefs.SetInt("ColorMode", 2);
        PlayerPrefs.SetInt("CurrentLanguage", 3);
        PlayerPrefs.SetFloat("PixelSize", 4f);
        // Restart keeps the PlayerPrefs folder, so the values set after the first start are the
        // ones restored; language 3 is expected to be Korean.
        Scene.Restart();
        Assert.Equal(2, Global.Instance.ColorMode);
        Assert.Equal(MultiLanguage.PresetLanguage.Korean, MultiLanguage.Instance.CurrentLanguage);
        Assert.Equal(4f, GlobalRef.Instance.PixelSizeSlider.mainSlider.value);
    }
}
