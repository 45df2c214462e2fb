/*
 * Puts a "Mod 菜单" button on the game's main menu. Install watches scene loads and keeps whether
 * the scene that loaded is the main menu (its name holds "Menu" or "Title", in any letter case);
 * Draw, called from MenuUI.Draw on every GUI pass, shows the button there while the menu is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MimesisModMenu
{
    internal static class MainMenuInjector
    {
        private static bool _onMainMenu;

        internal static void Install()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            string name = scene.name ?? "";
            _onMainMenu = name.IndexOf("Menu", StringComparison.OrdinalIgnoreCase) >= 0
                || name.IndexOf("Title", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static void Draw()
        {
            if (!_onMainMenu || MenuUI.Visible) return;
            var r = new Rect(Screen.width - 184, 24, 160, 40);
            Theme.Rect(r, Theme.AccentDark);
            Theme.RectOutline(r, Theme.Accent);
            if (GUI.Button(r, "Mod 菜单", Theme.BtnPrimary)) MenuUI.Open();
        }
    }
}
