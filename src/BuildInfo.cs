/*
 * Holds constant version and name strings; ModMenuMod shows Version in its startup log line.
 */
namespace MimesisModMenu
{
    /// <summary>版本号与构建常量（发版时同步更新这里）。</summary>
    internal static class BuildInfo
    {
        internal const string Version = "1.2.0";
        internal const string Name = "Mimesis Mod Menu";
        internal const string Author = "Local";
    }
}
