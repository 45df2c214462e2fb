// Drives the mod's GUI pass and the settings model inside this process.
using System.IO;
using System.Linq;
using MelonLoader;
using MimesisModMenu;
using UnityEngine;
using Xunit;

public class InProcessTests
{
    /// <summary>
    /// Deletes the saved preferences once before this class runs, so values saved by an earlier run
    /// do not load.
    /// </summary>
    static InProcessTests()
    {
        if (File.Exists("UserData/MelonPreferences.cfg")) File.Delete("UserData/MelonPreferences.cfg");
    }

    /// <summary>
    /// Rebuilds the model and returns the first item of the matching category. Single throws if
    /// there is no match or more than one.
    /// </summary>
    private static ConfigModel.Item Item(string category)
    {
        ConfigModel.Refresh();
        return ConfigModel.Categories.Single(c => c.Source.Identifier == category).Items[0];
    }

    [Fact]
    public void HotkeyInGuiPassOpensAndClosesMenu()
    {
        var mod = new ModMenuMod { LoggerInstance = new MelonLogger.Instance("test") };
        mod.OnInitializeMelon();
        GUI.Pass(new Event { type = EventType.KeyDown, keyCode = KeyCode.F9 }, mod.OnGUI);
        Assert.True(MenuUI.Visible);
        // Advances the frame count, so the two key events fall in different frames.
        Time.frameCount++;
        GUI.Pass(new Event { type = EventType.KeyDown, keyCode = KeyCode.F9 }, mod.OnGUI);
        Assert.False(MenuUI.Visible);
    }

    [Fact]
    public void BadNumberIsFlaggedAndNeverStored()
    {
        var entry = MelonPreferences.CreateCategory("T1").CreateEntry("Speed", 3);
        var item = Item("T1");
        // "4x" does not parse as an int, so the item is flagged and saving leaves the stored 3 in
        // place.
        ConfigModel.SetText(item, "4x");
        Assert.True(item.Invalid);
        ConfigModel.Save();
        Assert.Equal(3, entry.Value);
    }

    [Fact]
    public void SaveStoresAndWritesDiscardRestoresResetTakesDefault()
    {
        var entry = MelonPreferences.CreateCategory("T2").CreateEntry("Ratio", 0.5f);
        var item = Item("T2");
        ConfigModel.SetText(item, "0.75");
        ConfigModel.Save();
        Assert.Equal(0.75f, entry.Value);
        Assert.Contains("Ratio = 0.75", File.ReadAllText("UserData/MelonPreferences.cfg"));
        // The step changes only the pending value. Discard brings pending back to the stored 0.75,
        // and Reset sets it to the entry's default of 0.5 without storing it.
        ConfigModel.Step(item, 1);
        ConfigModel.Discard();
        Assert.Equal(0.75f, item.Pending);
        ConfigModel.Reset(item);
        Assert.Equal(0.5f, item.Pending);
    }
}
