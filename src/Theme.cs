/*
 * Holds the menu's colors, a lazily built 1x1 white texture, the GUIStyle set and small drawing
 * helpers. Ensure must run inside an OnGUI pass before any style is read, because every style
 * field stays null until then and GUI.skin is only usable there. It picks an OS font first so that
 * Make can give that font to each style. Rect tints the white texture through GUI.color to fill
 * areas, and RectOutline and LabelShadow build on it or on GUI.Label, restoring GUI.color
 * afterwards.
 */
using UnityEngine;

namespace MimesisModMenu
{
    /// <summary>
    /// 设计主题与绘制用的样式/纯色块集合。
    /// 字体取自系统字体；<see cref="Ensure"/> 在首帧 GUI 中调用以构建样式。
    /// </summary>
    internal static class Theme
    {
        // ---- 纯色块纹理（1x1 白，按需 tint）----
        private static Texture2D _white;
        /// <summary>
        /// Created on first access and then reused; HideAndDontSave keeps the texture out of saving
        /// and unused-asset unloading, so the cached reference stays valid.
        /// </summary>
        internal static Texture2D White
        {
            get
            {
                if (_white == null)
                {
                    _white = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                    _white.SetPixel(0, 0, Color.white);
                    _white.Apply();
                    _white.hideFlags = HideFlags.HideAndDontSave;
                }
                return _white;
            }
        }

        // ---- 颜色（调色板）----
        internal static readonly Color WindowBg  = new Color32(0x11, 0x12, 0x16, 0xF6);
        /// <summary>
        /// Colors are 8-bit RGBA, and a last byte of 0xFF is fully opaque; only WindowBg above and
        /// Dim below are translucent.
        /// </summary>
        internal static readonly Color HeaderBg  = new Color32(0x17, 0x19, 0x1E, 0xFF);
        internal static readonly Color SidebarBg = new Color32(0x14, 0x16, 0x1B, 0xFF);
        internal static readonly Color PanelBg   = new Color32(0x19, 0x1B, 0x21, 0xFF);
        internal static readonly Color RowBg     = new Color32(0x1D, 0x20, 0x27, 0xFF);
        internal static readonly Color RowHover  = new Color32(0x24, 0x28, 0x31, 0xFF);
        internal static readonly Color Line      = new Color32(0x2D, 0x31, 0x3B, 0xFF);
        internal static readonly Color Text      = new Color32(0xE4, 0xE8, 0xF0, 0xFF);
        internal static readonly Color TextDim   = new Color32(0x8C, 0x94, 0xA2, 0xFF);
        internal static readonly Color DescText  = new Color32(0x9E, 0xA7, 0xB6, 0xFF);
        internal static readonly Color TextFaint = new Color32(0x60, 0x67, 0x74, 0xFF);
        internal static readonly Color Accent    = new Color32(0x5C, 0xD0, 0xBE, 0xFF);   // 玻璃青
        internal static readonly Color AccentDark= new Color32(0x26, 0x5C, 0x56, 0xFF);   // ON 轨道底色
        internal static readonly Color Warn      = new Color32(0xE6, 0xB0, 0x56, 0xFF);
        internal static readonly Color Danger    = new Color32(0xDE, 0x66, 0x66, 0xFF);
        internal static readonly Color TrackBg   = new Color32(0x2C, 0x30, 0x3A, 0xFF);
        internal static readonly Color Dim       = new Color(0f, 0f, 0f, 0.55f);

        // ---- 样式（在 OnGUI 内 Ensure() 构建一次后复用）----
        internal static GUIStyle Title, Subtitle, SectionLabel;
        /// <summary>
        /// These fields stay null until Ensure has run.
        /// </summary>
        internal static GUIStyle NameStyle, DescStyle, BadgeStyle;
        internal static GUIStyle SideNameOn, SideNameOff, SideSubFaint, SideSubDirty, AccentText;
        internal static GUIStyle BodyCenter;
        internal static GUIStyle Field, FieldRight;
        internal static GUIStyle Window;
        internal static GUIStyle BtnPrimary, BtnPrimaryDim, BtnDanger, BtnDangerDim, BtnGhost, BtnGhostHover;
        internal static GUIStyle BtnLink, BtnLinkHover, BtnClose, BtnCloseHover;
        internal static GUIStyle ArrowBtn;

        /// <summary>
        /// Set by Ensure to an OS font if one loads, otherwise to the current skin font, which can
        /// itself be null.
        /// </summary>
        internal static Font Font;
        private static bool _ready;

        /// <summary>构建样式（幂等，OnGUI 内调用一次即可）。</summary>
        internal static void Ensure()
        {
            // _ready is set before any building, so Ensure builds at most once even if a later
            // step throws.
            if (_ready) return;
            _ready = true;

            // 字体：按候选列表取系统字体。
            Font = LoadFont(15);
            if (Font == null)
            {
                Font = GUI.skin != null ? GUI.skin.font : null;   // 兜底：皮肤字体可能仅含 ASCII
            }

            Title        = Make(18, Text, FontStyle.Bold, TextAnchor.MiddleLeft);
            Subtitle     = Make(12, TextDim, FontStyle.Normal, TextAnchor.MiddleLeft);
            SectionLabel = Make(13, TextDim, FontStyle.Bold, TextAnchor.MiddleLeft);
            NameStyle    = Make(15, Text, FontStyle.Normal, TextAnchor.MiddleLeft);
            DescStyle    = Make(13, DescText, FontStyle.Normal, TextAnchor.MiddleLeft);
            BadgeStyle   = Make(11, TextFaint, FontStyle.Normal, TextAnchor.MiddleRight);

            SideNameOn   = Make(15, Text, FontStyle.Normal, TextAnchor.MiddleLeft);
            SideNameOff  = Make(15, TextDim, FontStyle.Normal, TextAnchor.MiddleLeft);
            SideSubFaint = Make(12, TextFaint, FontStyle.Normal, TextAnchor.MiddleLeft);
            SideSubDirty = Make(12, Warn, FontStyle.Normal, TextAnchor.MiddleLeft);
            AccentText   = Make(12, Accent, FontStyle.Bold, TextAnchor.MiddleLeft);

            BodyCenter   = Make(15, Text, FontStyle.Normal, TextAnchor.MiddleCenter);

            Field        = Make(14, Text, FontStyle.Normal, TextAnchor.MiddleLeft);
            Field.padding = new RectOffset(9, 9, 5, 5);
            // A copy of Field, so it keeps the 9/9/5/5 padding and changes only the alignment.
            FieldRight   = new GUIStyle(Field) { alignment = TextAnchor.MiddleRight };

            // The backgrounds are null in all three states, so this style draws no box of its own;
            // fills come from Rect.
            Window = Base();
            Window.normal.background = null;
            Window.hover.background = null;
            Window.active.background = null;

            // The three Tint results are separate copies, so a later change to BtnPrimary alters
            // BtnPrimary only.
            BtnPrimary    = Make(14, Text, FontStyle.Normal, TextAnchor.MiddleCenter);
            BtnPrimaryDim = Tint(BtnPrimary, TextFaint);
            BtnDanger     = Tint(BtnPrimary, Color.white);
            BtnDangerDim  = Tint(BtnPrimary, TextFaint);

            BtnGhost      = Make(14, TextDim, FontStyle.Normal, TextAnchor.MiddleCenter);
            BtnGhostHover = Tint(BtnGhost, Text);
            BtnLink       = Make(13, TextDim, FontStyle.Normal, TextAnchor.MiddleCenter);
            BtnLinkHover  = Tint(BtnLink, Accent);
            BtnClose      = Make(15, TextDim, FontStyle.Normal, TextAnchor.MiddleCenter);
            BtnCloseHover = Tint(BtnClose, Color.white);

            ArrowBtn      = Make(12, Text, FontStyle.Normal, TextAnchor.MiddleCenter);
        }

        /// <summary>为常用字号预请求本菜单将用到的字形，减少首次绘制卡顿。</summary>
        internal static void Warmup(string text)
        {
            if (string.IsNullOrEmpty(text) || Font == null) return;
            // These are exactly the sizes Make uses. Only the Normal style is requested, so bold
            // text such as Title still loads its glyphs on first draw. The first failure ends the
            // loop, and the remaining sizes load lazily.
            int[] sizes = { 11, 12, 13, 14, 15, 18 };
            foreach (var sz in sizes)
            {
                try { Font.RequestCharactersInTexture(text, sz, FontStyle.Normal); }
                catch { break; }
            }
        }

        /// <summary>
        /// The same color is set for normal, hover and active, so a style never changes color on
        /// mouse-over; hover looks are separate Tint copies instead.
        /// </summary>
        private static GUIStyle Make(int size, Color color, FontStyle style = FontStyle.Normal, TextAnchor anchor = TextAnchor.MiddleLeft)
        {
            var s = Base();
            s.font = Font;
            s.fontSize = size;
            s.fontStyle = style;
            s.alignment = anchor;
            s.normal.textColor = color;
            s.hover.textColor = color;
            s.active.textColor = color;
            return s;
        }

        /// <summary>
        /// The copy constructor takes every setting from src, then the initializers replace only
        /// the text color of three states; for example, Tint(BtnLink, Accent) keeps size 13 and
        /// centered alignment.
        /// </summary>
        private static GUIStyle Tint(GUIStyle src, Color color)
        {
            return new GUIStyle(src)
            {
                normal = { textColor = color },
                hover = { textColor = color },
                active = { textColor = color }
            };
        }

        /// <summary>
        /// Rich text is on, wrapping is off and clipping is on, so long text is cut at the rect
        /// edge instead of wrapping or spilling over.
        /// </summary>
        private static GUIStyle Base()
        {
            return new GUIStyle
            {
                richText = true,
                wordWrap = false,
                clipping = TextClipping.Clip
            };
        }

        private static Font LoadFont(int size)
        {
            // The array overload lets the OS supply a family from the list. If that throws or
            // returns null, only the first name is tried on its own, and null is returned when
            // both fail.
            string[] names = { "Microsoft YaHei UI", "Microsoft YaHei", "Noto Sans CJK SC", "Source Han Sans SC", "Segoe UI", "Arial" };
            try
            {
                var f = Font.CreateDynamicFontFromOSFont(names, size);
                if (f != null) return f;
            }
            catch { }
            try { return Font.CreateDynamicFontFromOSFont(names[0], size); } catch { }
            return null;
        }

        // ---- 绘制辅助 ----
        internal static void Rect(Rect r, Color c)
        {
            // GUI.color multiplies the white pixel, so the fill comes out exactly c, alpha
            // included; restoring prev keeps the tint out of later GUI calls.
            var prev = GUI.color;
            GUI.color = c;
            GUI.DrawTexture(r, White);
            GUI.color = prev;
        }

        internal static void RectOutline(Rect r, Color c, float t = 1f)
        {
            // Four strips of thickness t are drawn inside r; for r = (10, 10, 100, 40) and t = 2,
            // the bottom strip starts at y = 50 - 2 = 48.
            Rect(new Rect(r.x, r.y, r.width, t), c);
            Rect(new Rect(r.x, r.yMax - t, r.width, t), c);
            Rect(new Rect(r.x, r.y, t, r.height), c);
            Rect(new Rect(r.xMax - t, r.y, t, r.height), c);
        }

        /// <summary>带 1px 偏移黑影的标签。</summary>
        internal static void LabelShadow(Rect r, string text, GUIStyle style)
        {
            var prev = GUI.color;
            // The shadow is drawn first, offset by one pixel, with GUI.color at 55% black; the
            // text color is multiplied by it, so the shadow is black whatever the style's color.
            GUI.color = Dim;
            GUI.Label(new Rect(r.x + 1, r.y + 1, r.width, r.height), text, style);
            GUI.color = prev;
            GUI.Label(r, text, style);
        }
    }
}
