// Runs the example host in a fresh folder, as MelonLoader and the game would run the mod.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class HostTests
{
    /// <summary>
    /// Each test gets its own new temporary folder, because xUnit makes a new instance per test.
    /// Run uses it as the working directory, and File reads UserData inside it.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("modmenu").FullName;

    /// <summary>
    /// Starts example.dll from the test output folder under dotnet and writes the input script to
    /// it. Unless closeInput is false, it closes stdin so the example sees the end of its script.
    /// It returns everything printed and fails the test if the process is still running after 30
    /// seconds.
    /// </summary>
    private string Run(string input, string args = "", bool closeInput = true)
    {
        var p = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll") + " " + args)
        {
            WorkingDirectory = _dir, RedirectStandardInput = true, RedirectStandardOutput = true
        });
        p.StandardInput.Write(input);
        if (closeInput) p.StandardInput.Close();
        // Reading starts before the wait, so a full output pipe cannot block the example while the
        // test waits for it to exit.
        var output = p.StandardOutput.ReadToEndAsync();
        Assert.True(p.WaitForExit(30000), "the example did not end");
        return output.Result;
    }

    private string File(string name) => System.IO.File.ReadAllText(Path.Combine(_dir, "UserData", name));

    /// <summary>The centre of the first drawn text, as "X Y".</summary>
    private static string At(string shown, string text)
    {
        // Each drawn line is four numbers followed by the text. The split limit of 5 keeps spaces
        // inside the text. For "10 20 100 30 F9" this gives "60 35". The first match wins, and the
        // call throws if nothing matches.
        var f = shown.Split('\n').Select(l => l.Split(' ', 5)).First(p => p.Length == 5 && p[4] == text)
            .Take(4).Select(double.Parse).ToArray();
        return (f[0] + f[2] / 2) + " " + (f[1] + f[3] / 2);
    }

    /// <summary>
    /// Counts the lines that end with a space and the text, which is how many times it was drawn
    /// across all show commands.
    /// </summary>
    private static int Count(string s, string text) => s.Split('\n').Count(l => l.EndsWith(" " + text));

    [Fact]
    public void StartsWithVersionAndHotkey()
    {
        Assert.Contains("Mimesis Mod Menu v1.2.0 已加载，热键 F9", Run(""));
        Assert.Contains("MenuKey = F9", File("MelonPreferences.cfg"));
    }

    [Fact]
    public void SelfTestShootsMainMenuAndOpenMenuThenQuits()
    {
        // Stdin stays open, so the run ends only if the self-test quits by itself.
        Run("scene MainMenu\nwait 31\n", "--mm-selftest", closeInput: false);
        Assert.Contains("Mod 菜单", File("modmenu_mainmenu.png"));
        Assert.Contains("保存", File("modmenu_open.png"));
    }

    [Fact]
    public void InventoryCountsEveryModsEntriesAfterSixSeconds()
    {
        Assert.Contains("配置清单：2 个分类 / 3 项", Run("pref Other Speed 3\npref Other Name bob\nwait 7\n"));
    }

    [Fact]
    public void HotkeyOpensAndHotkeyOrEscapeCloses()
    {
        // Four shows give open, closed, open, closed, so 保存 appears twice.
        Assert.Equal(2, Count(Run("key F9\nshow\nkey F9\nshow\nkey F9\nshow\nkey Escape\nshow\n"), "保存"));
    }

    [Fact]
    public void SavedMenuKeyBecomesHotkeyAndUnknownNameKeepsIt()
    {
        var shown = Run("key F9\nshow\n");
        // Builds one edit as a template: click the key field, erase its two characters, type the
        // new name, click the 保存 label, then press Escape. The click positions come from the first
        // run, so this relies on each run drawing the menu in the same place.
        string edit = "click " + At(shown, "F9") + "\nkey Backspace\nkey Backspace\ntype {0}\nclick " + At(shown, "保存") + "\nkey Escape\n";
        // The F8 edit saves, so the next F8 opens the menu (first 保存). After "Nope" is saved, F8
        // still opens it (second 保存) and F8 closes it again. The edit therefore runs twice and
        // saves twice.
        var output = Run("key F9\n" + string.Format(edit, "F8") + "key F8\nshow\n" + string.Format(edit, "Nope") + "key F8\nshow\nkey F8\nshow\n");
        Assert.Equal(2, Count(output, "保存"));
        Assert.Equal(2, Count(output, "已保存 1 项配置"));
        Assert.Contains("MenuKey = Nope", File("MelonPreferences.cfg"));
    }

    [Fact]
    public void MainMenuButtonOpensMenuAndLeavesWithTheScene()
    {
        var shown = Run("scene MainMenu\nshow\n");
        var output = Run("scene MainMenu\nclick " + At(shown, "Mod 菜单") + "\nshow\nkey Escape\nscene Level1\nshow\n");
        Assert.Equal(1, Count(output, "保存"));
        // The button's exact line from the first run appears in neither show: once with the menu
        // open, once after Level1.
        Assert.DoesNotContain(shown.Split('\n').First(l => l.EndsWith(" Mod 菜单")), output);
    }
}
