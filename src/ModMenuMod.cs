/*
 * Registers a hotkey preference, shows the menu when that key is pressed, and draws it on every
 * GUI pass, hiding it if drawing throws. OnInitializeMelon must run first: it sets the shared Log,
 * creates the entry that ParseHotkey reads, schedules a one-time count of the settings six seconds
 * later, and turns on the self-test when the launch flag is present. OnUpdate re-reads the hotkey
 * when its stored name changes, keeps the cursor free while the menu is visible, runs the delayed
 * count, and advances the timed self-test stages.
 */
using System;
using System.IO;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(MimesisModMenu.ModMenuMod), MimesisModMenu.BuildInfo.Name, MimesisModMenu.BuildInfo.Version, MimesisModMenu.BuildInfo.Author)]

namespace MimesisModMenu
{
    /// <summary>
    /// 主入口。F9（可配置）打开 Mod 菜单；菜单按真实 MelonPreferences 动态生成。
    /// </summary>
    public class ModMenuMod : MelonMod
    {
        internal static MelonLogger.Instance Log;

        /// <summary>
        /// The active key and the preference text it was parsed from; OnUpdate compares the
        /// preference against _hotkeyName to notice edits, and both keep their last good values
        /// when a new name fails to parse.
        /// </summary>
        private KeyCode _hotkey = KeyCode.F9;
        private string _hotkeyName = "F9";

        private const string PrefCategory = "MimesisModMenu";
        private MelonPreferences_Entry<string> _hotkeyEntry;

        // ---- 自检（启动参数 --mm-selftest）：进主菜单 -> 截图 -> 打开菜单 -> 截图 -> 退出 ----
        private bool _selfTest;
        /// <summary>
        /// Stage runs 0 to 4, and _selfTestAt is the realtime deadline for the next stage; no
        /// branch matches stage 4, so the sequence stops there.
        /// </summary>
        private int _selfTestStage;
        private float _selfTestAt;

        // ---- 枚举诊断：加载 6 秒后记一次配置清单（仅作诊断）----
        private bool _inventoryLogged;
        private float _inventoryAt;

        public override void OnInitializeMelon()
        {
            Log = LoggerInstance;
            try
            {
                var cat = MelonPreferences.CreateCategory(PrefCategory, "Mod 菜单");
                _hotkeyEntry = cat.CreateEntry("MenuKey", "F9", "热键", description: "打开/关闭菜单的按键名（KeyCode），例如 F9 / Insert / F8");
            }
            catch (Exception ex)
            {
                Log.Warning("注册自身配置失败（不影响菜单）: " + ex.Message);
            }
            ParseHotkey();
            Log.Msg("Mimesis Mod Menu v" + BuildInfo.Version + " 已加载，热键 " + _hotkey + "（打开时枚举配置）");

            // 6 秒后记录一次配置清单；菜单本身在打开时枚举。
            _inventoryAt = Time.realtimeSinceStartup + 6f;
            MainMenuInjector.Install();

            // The flag matches in any letter case; passing it twice only resets the deadline.
            foreach (var a in Environment.GetCommandLineArgs())
            {
                if (string.Equals(a, "--mm-selftest", StringComparison.OrdinalIgnoreCase))
                {
                    _selfTest = true;
                    _selfTestAt = Time.realtimeSinceStartup + 22f;   // 等主菜单加载完成后再截图
                    Log.Msg("自检模式已启用（--mm-selftest）");
                }
            }
        }

        /// <summary>
        /// The parse ignores case, so "insert" gives KeyCode.Insert and stores "insert" as the
        /// name. An empty or unknown name leaves both fields unchanged, so the previous key keeps
        /// working; a null entry falls back to F9.
        /// </summary>
        private void ParseHotkey()
        {
            string name = _hotkeyEntry != null ? _hotkeyEntry.Value : "F9";
            if (!string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out KeyCode k))
            {
                _hotkey = k;
                _hotkeyName = name;
            }
        }

        public override void OnUpdate()
        {
            // 若用户改了配置中的热键，运行时同步
            if (_hotkeyEntry != null && !string.Equals(_hotkeyEntry.Value, _hotkeyName, StringComparison.Ordinal))
                ParseHotkey();

            // 热键打开菜单（菜单已开时的关闭统一放在 OnGUI，确保 Event 已处理、可 Use() 吞掉按键）
            if (!MenuUI.Visible)
            {
                // This path only opens the menu; an exception from the key lookup is swallowed so
                // the rest of OnUpdate still runs.
                try { if (Input.GetKeyDown(_hotkey)) MenuUI.Toggle(); }
                catch (Exception) { }
            }

            // 光标保持为交互模式
            if (MenuUI.Visible)
            {
                Cursor.visible = true;
                if (Cursor.lockState != CursorLockMode.None) Cursor.lockState = CursorLockMode.None;
            }

            // 诊断枚举（仅执行一次）
            if (!_inventoryLogged && Time.realtimeSinceStartup >= _inventoryAt)
            {
                // The flag is set before the work, so a throwing enumeration is attempted once and
                // not on every frame.
                _inventoryLogged = true;
                try
                {
                    ConfigModel.Refresh();
                    Log.Msg("配置清单：" + ConfigModel.Categories.Count + " 个分类 / " + ConfigModel.EntryCount + " 项");
                    if (ConfigModel.Categories.Count == 0)
                        Log.Warning("未枚举到任何配置分类，菜单打开后会为空。");
                }
                catch (Exception ex) { Log.Warning("枚举配置失败: " + ex.Message); }
            }

            if (_selfTest) RunSelfTest();
        }

        public override void OnGUI()
        {
            var ev = Event.current;
            // The same key also opens the menu from the IMGUI event, but only when no control has
            // keyboard focus (keyboardControl 0), so typing the key in a text field does not open
            // it; Use() consumes the event.
            if (ev != null && ev.type == EventType.KeyDown && !MenuUI.Visible
                && GUIUtility.keyboardControl == 0 && ev.keyCode == _hotkey)
            {
                MenuUI.Toggle();
                ev.Use();
            }

            try { MenuUI.Draw(_hotkey); }
            catch (Exception ex)
            {
                Log.Error("绘制菜单异常: " + ex);
                MenuUI.Visible = false;   // 发生异常时自动收起，避免卡住光标
            }
        }

        // ----------------------- 自检 -----------------------
        private void RunSelfTest()
        {
            // With the flag, the first shot is taken 22 s after init, the menu opens 2 s later,
            // the second shot follows 3 s after that, and Quit is called 3 s later, about 30 s in
            // total.
            if (_selfTestStage == 0 && Time.realtimeSinceStartup >= _selfTestAt)
            {
                Capture("modmenu_mainmenu.png");
                _selfTestStage = 1;
                _selfTestAt = Time.realtimeSinceStartup + 2f;
            }
            else if (_selfTestStage == 1 && Time.realtimeSinceStartup >= _selfTestAt)
            {
                MenuUI.Open();
                _selfTestStage = 2;
                _selfTestAt = Time.realtimeSinceStartup + 3f;
                Log.Msg("自检：菜单已打开，3 秒后截图");
            }
            else if (_selfTestStage == 2 && Time.realtimeSinceStartup >= _selfTestAt)
            {
                Capture("modmenu_open.png");
                _selfTestStage = 3;
                _selfTestAt = Time.realtimeSinceStartup + 3f;
            }
            else if (_selfTestStage == 3 && Time.realtimeSinceStartup >= _selfTestAt)
            {
                Log.Msg("自检结束，退出游戏");
                Application.Quit();
                _selfTestStage = 4;
            }
        }

        private void Capture(string fileName)
        {
            try
            {
                // Writes into a UserData folder beside the game's data folder; CreateDirectory
                // does nothing if it already exists. CaptureScreenshot only queues the capture for
                // the end of the frame, so the file may not exist yet when the path is logged.
                string dir = Path.Combine(Application.dataPath, "..", "UserData");
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, fileName);
                ScreenCapture.CaptureScreenshot(path);
                Log.Msg("自检：截图已写入 " + path);
            }
            catch (Exception ex) { Log.Warning("自检截图失败: " + ex.Message); }
        }
    }
}
