/*
 * Draws the settings menu with plain GUI calls and explicit rects: a centred window over a dim
 * overlay with a header, a sidebar of categories, the selected category's entries with an editor
 * each, and a footer that saves or discards the pending edits held by ConfigModel. While shown, the
 * configured hotkey or Escape closes it from the GUI pass.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace MimesisModMenu
{
    /// <summary>
    /// State lives in static fields so it lasts between GUI passes; each Draw both lays out the
    /// window and reacts to Event.current.
    /// </summary>
    internal static class MenuUI
    {
        /// <summary>
        /// Cleared by the close button, Escape, the hotkey or Toggle; while false, Draw stops after
        /// the main-menu button.
        /// </summary>
        internal static bool Visible;

        /// <summary>
        /// The 580-high window keeps 464 between header and footer; the 210-wide sidebar leaves 670
        /// of its 880 for entries, each row 64 high plus an 8-pixel gap.
        /// </summary>
        private const float W = 880f, H = 580f, HeadH = 56f, FootH = 60f, SideW = 210f, RowH = 64f;
        /// <summary>
        /// Characters of the fixed labels and marks, passed once to Theme.Warmup along with every
        /// category and entry name and description.
        /// </summary>
        private const string FixedText = "Mod 菜单分类项未保存默认开启关闭放弃更改所有已找到任何配置‹›✕v0123456789.";
        private static int _openedFrame = -1;
        /// <summary>
        /// Clamped on every draw because a Refresh can leave fewer categories.
        /// </summary>
        private static int _selected;
        private static Vector2 _scroll;
        private static bool _warmed;

        /// <summary>Enumerates the settings, then shows the menu.</summary>
        internal static void Open()
        {
            // Refresh keeps items with unsaved edits, so closing and reopening the menu does not
            // lose them.
            ConfigModel.Refresh();
            Visible = true;
            _openedFrame = Time.frameCount;
        }

        internal static void Toggle()
        {
            if (Visible) Visible = false;
            else Open();
        }

        /// <summary>hotkey is the key ModMenuMod parsed from its MenuKey entry.</summary>
        internal static void Draw(KeyCode hotkey)
        {
            Theme.Ensure();
            MainMenuInjector.Draw();
            // Runs before the visibility check so the main-menu button shows while the menu is
            // hidden.
            if (!Visible) return;

            // Not while a text field has focus, and not in the frame in which OnUpdate opened it.
            var ev = Event.current;
            if (ev != null && ev.type == EventType.KeyDown && GUIUtility.keyboardControl == 0
                && Time.frameCount != _openedFrame && (ev.keyCode == KeyCode.Escape || ev.keyCode == hotkey))
            {
                Visible = false;
                // Use stops later calls in this pass from reacting to the key; returning before
                // BeginGroup keeps the group stack balanced.
                ev.Use();
                return;
            }

            var cats = ConfigModel.Categories;
            if (!_warmed)
            {
                _warmed = true;
                Theme.Warmup(FixedText + string.Concat(cats.Select(c => c.Source.DisplayName
                    + string.Concat(c.Items.Select(i => i.Entry.DisplayName + i.Entry.Description)))));
            }

            // On a 1920 by 1080 screen the window's corner lands at (520, 250).
            var win = new Rect((Screen.width - W) / 2f, (Screen.height - H) / 2f, W, H);
            Theme.Rect(new Rect(0, 0, Screen.width, Screen.height), Theme.Dim);
            Theme.Rect(win, Theme.WindowBg);
            Theme.RectOutline(win, Theme.Line);
            // Until EndGroup, rects are relative to the window's corner, so W - 48 puts the close
            // button's left edge 48 pixels in from the window's right.
            GUI.BeginGroup(win, Theme.Window);

            // Header
            Theme.Rect(new Rect(0, 0, W, HeadH), Theme.HeaderBg);
            Theme.Rect(new Rect(0, HeadH - 1, W, 1), Theme.Line);
            Theme.LabelShadow(new Rect(20, 0, 110, HeadH), "Mod 菜单", Theme.Title);
            GUI.Label(new Rect(126, 2, 120, HeadH), "v" + BuildInfo.Version, Theme.Subtitle);
            // This pass still draws the rest; the window is gone from the next pass.
            if (GUI.Button(new Rect(W - 48, 10, 36, 36), "✕", Theme.BtnClose)) Visible = false;

            // Sidebar
            Theme.Rect(new Rect(0, HeadH, SideW, H - HeadH - FootH), Theme.SidebarBg);
            GUI.Label(new Rect(20, HeadH + 8, 160, 24), "分类", Theme.SectionLabel);
            // With no categories, Min gives -1 and Max lifts it to 0; the entries area checks the
            // count before indexing.
            _selected = Math.Max(0, Math.Min(_selected, cats.Count - 1));
            for (int i = 0; i < cats.Count; i++)
            {
                // Row i starts at y = 94 + 52i, so 48-high rows sit 4 apart: row 2 starts at 198.
                var r = new Rect(8, HeadH + 38 + i * 52, SideW - 16, 48);
                bool on = i == _selected;
                int dirty = cats[i].EditedCount;
                if (on)
                {
                    Theme.Rect(r, Theme.RowBg);
                    Theme.Rect(new Rect(r.x, r.y, 3, r.height), Theme.Accent);
                }
                GUI.Label(new Rect(r.x + 14, r.y + 4, r.width - 20, 22), cats[i].Source.DisplayName, on ? Theme.SideNameOn : Theme.SideNameOff);
                GUI.Label(new Rect(r.x + 14, r.y + 26, r.width - 20, 18), dirty > 0 ? dirty + " 项未保存" : cats[i].Items.Count + " 项",
                    dirty > 0 ? Theme.SideSubDirty : Theme.SideSubFaint);
                // An invisible button over the whole row; clicking the row already selected does
                // nothing, so its scroll position stays.
                if (GUI.Button(r, "", GUIStyle.none) && !on)
                {
                    _selected = i;
                    _scroll = Vector2.zero;
                }
            }

            // Entries
            var area = new Rect(SideW, HeadH, W - SideW, H - HeadH - FootH);
            Theme.Rect(area, Theme.PanelBg);
            if (cats.Count == 0) GUI.Label(area, "未找到任何配置项", Theme.BodyCenter);
            else
            {
                var items = cats[_selected].Items;
                // A 16-pixel margin plus 72 per row: five items give a 376-high view.
                var view = new Rect(0, 0, area.width - 20, 16 + items.Count * (RowH + 8));
                _scroll = GUI.BeginScrollView(area, _scroll, view);
                for (int i = 0; i < items.Count; i++)
                    DrawRow(items[i], new Rect(16, 16 + i * (RowH + 8), view.width - 16, RowH));
                GUI.EndScrollView();
            }

            // Footer
            int pending = ConfigModel.EditedCount;
            float fy = H - FootH;
            Theme.Rect(new Rect(0, fy, W, FootH), Theme.HeaderBg);
            Theme.Rect(new Rect(0, fy, W, 1), Theme.Line);
            GUI.Label(new Rect(20, fy, 300, FootH), pending > 0 ? pending + " 项未保存" : "所有更改已保存",
                pending > 0 ? Theme.SideSubDirty : Theme.SideSubFaint);
            var discard = new Rect(W - 262, fy + 12, 110, 36);
            var save = new Rect(W - 136, fy + 12, 116, 36);
            Theme.Rect(discard, pending > 0 ? Theme.Danger : Theme.TrackBg);
            Theme.Rect(save, pending > 0 ? Theme.AccentDark : Theme.TrackBg);
            // Both buttons take clicks but act only while something is pending.
            if (GUI.Button(discard, "放弃更改", pending > 0 ? Theme.BtnDanger : Theme.BtnDangerDim) && pending > 0)
                ConfigModel.Discard();
            if (GUI.Button(save, "保存", pending > 0 ? Theme.BtnPrimary : Theme.BtnPrimaryDim) && pending > 0)
                ModMenuMod.Log.Msg("已保存 " + ConfigModel.Save() + " 项配置");

            GUI.EndGroup();
        }

        /// <summary>
        /// With the row at x 16 and 634 wide, ex is 390: the type badge spans 290 to 376, the
        /// editor 390 to 574 and the default button 586 to 638.
        /// </summary>
        private static void DrawRow(ConfigModel.Item item, Rect r)
        {
            Theme.Rect(r, Theme.RowBg);
            if (item.Edited) Theme.Rect(new Rect(r.x, r.y, 3, r.height), Theme.Warn);
            float ex = r.xMax - 260;
            GUI.Label(new Rect(r.x + 16, r.y + 8, ex - r.x - 110, 24), item.Entry.DisplayName, Theme.NameStyle);
            GUI.Label(new Rect(r.x + 16, r.y + 34, ex - r.x - 30, 20), item.Entry.Description, Theme.DescStyle);
            // Type.Name is the runtime name, so an int entry shows Int32 and a float one Single.
            GUI.Label(new Rect(ex - 100, r.y + 8, 86, 24), item.Type.Name, Theme.BadgeStyle);

            var e = new Rect(ex, r.y + 16, 184, 32);
            var inner = new Rect(e.x + 30, e.y, e.width - 60, e.height);
            var t = item.Type;
            if (!item.Editable)
                GUI.Label(e, Convert.ToString(item.Entry.BoxedValue, CultureInfo.InvariantCulture), Theme.DescStyle);
            else if (t == typeof(bool))
            {
                bool on = (bool)item.Pending;
                var track = new Rect(e.x, e.y + 4, 48, 24);
                Theme.Rect(track, on ? Theme.AccentDark : Theme.TrackBg);
                Theme.Rect(new Rect(on ? track.xMax - 22 : track.x + 2, track.y + 2, 20, 20), on ? Theme.Accent : Theme.TextDim);
                GUI.Label(new Rect(e.x + 60, e.y, 80, e.height), on ? "开启" : "关闭", on ? Theme.AccentText : Theme.SideSubFaint);
                // The 140-wide hit area covers track and label; toggling twice puts back the
                // stored value, so the row no longer counts as edited.
                if (GUI.Button(new Rect(e.x, e.y, 140, e.height), "", GUIStyle.none)) ConfigModel.Set(item, !on);
            }
            else if (t == typeof(string)) Field(item, e, Theme.Field);
            else
            {
                // Step moves an int by 1 and a float or double by 0.1 rounded to four places, and
                // wraps an enum around at either end.
                if (GUI.Button(new Rect(e.x, e.y, 28, e.height), "‹", Theme.ArrowBtn)) ConfigModel.Step(item, -1);
                if (GUI.Button(new Rect(e.xMax - 28, e.y, 28, e.height), "›", Theme.ArrowBtn)) ConfigModel.Step(item, 1);
                // Enums are only stepped, never typed; numbers are typed in the 124-wide middle
                // between the arrows.
                if (t.IsEnum) GUI.Label(inner, ConfigModel.Format(item), Theme.BodyCenter);
                else Field(item, inner, Theme.FieldRight);
            }
            if (GUI.Button(new Rect(r.xMax - 64, r.y + 16, 52, 32), "默认", Theme.BtnLink)) ConfigModel.Reset(item);
        }

        /// <summary>A text field over the pending value, outlined in Danger while its text does not parse.</summary>
        private static void Field(ConfigModel.Item item, Rect r, GUIStyle style)
        {
            Theme.Rect(r, Theme.TrackBg);
            if (item.Invalid) Theme.RectOutline(r, Theme.Danger);
            string shown = ConfigModel.Format(item);
            // shown is the typed text while there is some, so unparsed text stays: typing a after
            // 5 in an int field gives 5a, Pending stays 5 and the field is outlined.
            string text = GUI.TextField(r, shown, style);
            if (text != shown) ConfigModel.SetText(item, text);
        }
    }
}
