/*
 * Stand-in for Unity, not Unity itself, and no renderer: only what src/ calls. GUI calls record
 * their text and screen rect, buttons answer a mouse-down inside them, a clicked text field takes
 * the typed text, and a screenshot writes the last repaint's record as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Escape, Insert, Delete, Home, End,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        /// <summary>
        /// Holds only these keys, numbered in order from zero, where Unity's KeyCode has many more
        /// keys with their own fixed values.
        /// </summary>
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }
    public enum EventType { MouseDown, KeyDown, Repaint, Used }
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }
    public enum TextClipping { Overflow, Clip }
    public enum TextureFormat { RGBA32 }
    public enum HideFlags { None, HideAndDontSave }
    public enum CursorLockMode { None, Locked, Confined }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0f, 0f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMax => x + width;
        public float yMax => y + height;
        public bool Contains(Vector2 p) => p.x >= x && p.x < xMax && p.y >= y && p.y < yMax;
        internal bool Overlaps(Rect o) => o.xMax > x && o.x < xMax && o.yMax > y && o.y < yMax;
        internal Rect Intersect(Rect o)
        {
            float x0 = Math.Max(x, o.x), y0 = Math.Max(y, o.y);
            return new Rect(x0, y0, Math.Max(0f, Math.Min(xMax, o.xMax) - x0), Math.Max(0f, Math.Min(yMax, o.yMax) - y0));
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", x, y, width, height);
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class Font
    {
        public static Font CreateDynamicFontFromOSFont(string[] names, int size) => new Font();
        public static Font CreateDynamicFontFromOSFont(string name, int size) => new Font();
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    public class Texture2D
    {
        public HideFlags hideFlags;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
        public void SetPixel(int x, int y, Color c) { }
        public void Apply() { }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public bool richText, wordWrap;
        public TextClipping clipping;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
        public static GUIStyle none => new GUIStyle();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            padding = other.padding; richText = other.richText; wordWrap = other.wordWrap; clipping = other.clipping;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active);
        }
        private static GUIStyleState Copy(GUIStyleState s) => new GUIStyleState { background = s.background, textColor = s.textColor };
    }

    public class GUISkin
    {
        public Font font;
    }

    public class Event
    {
        public static Event current { get; set; }
        public EventType type;
        public KeyCode keyCode;
        public char character;
        public Vector2 mousePosition;
        public void Use() => type = EventType.Used;
    }

    public static class Input
    {
        public static KeyCode pressed;
        /// <summary>
        /// True only for the one key the host set for this frame, where Unity reports every key
        /// pressed in the frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == pressed;
    }

    public static class Cursor
    {
        public static bool visible;
        public static CursorLockMode lockState;
    }

    public static class Time
    {
        public static float realtimeSinceStartup;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class GUIUtility
    {
        public static int keyboardControl;
    }

    public static class Application
    {
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// Only raises a flag the host loop reads, where Unity shuts the player down.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Writes the last repaint's text record, where Unity saves a PNG image of the screen.
        /// </summary>
        public static void CaptureScreenshot(string path) => File.WriteAllLines(path, GUI.Drawn);
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
        public static Color color = Color.white;
        /// <summary>What the last repaint drew: "x y width height text", one line per text.</summary>
        public static List<string> Drawn = new List<string>();

        private static List<string> _pass = new List<string>();
        private static readonly Stack<(Vector2 offset, Rect clip)> _stack = new Stack<(Vector2, Rect)>();
        private static Vector2 _offset;
        private static Rect _clip;
        private static int _ids;

        /// <summary>Host side: one GUI pass for the event e.</summary>
        public static void Pass(Event e, Action onGui)
        {
            Event.current = e;
            _pass = new List<string>();
            _stack.Clear();
            _offset = Vector2.zero;
            _clip = new Rect(0, 0, Screen.width, Screen.height);
            _ids = 0;
            if (e.type == EventType.MouseDown) GUIUtility.keyboardControl = 0;
            onGui();
            if (e.type == EventType.Repaint) Drawn = _pass;
        }

        private static Rect Abs(Rect r) => new Rect(r.x + _offset.x, r.y + _offset.y, r.width, r.height);

        private static Rect Show(Rect r, string text)
        {
            var a = Abs(r);
            if (!string.IsNullOrEmpty(text) && _clip.Overlaps(a)) _pass.Add(a + " " + text);
            return a;
        }

        private static bool Clicked(Rect a)
        {
            var e = Event.current;
            if (e.type != EventType.MouseDown || !a.Contains(e.mousePosition) || !_clip.Contains(e.mousePosition)) return false;
            e.Use();
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style) => Show(position, text);

        /// <summary>
        /// Fires on a mouse-down inside the rect and ignores the style, where Unity's button fires
        /// when the mouse is released over it.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style) => Clicked(Show(position, text));

        /// <summary>
        /// Handles only a click for focus, Backspace and appended characters, where Unity's field
        /// also moves a caret and selects text.
        /// </summary>
        public static string TextField(Rect position, string text, GUIStyle style)
        {
            int id = ++_ids;
            var e = Event.current;
            if (Clicked(Abs(position))) GUIUtility.keyboardControl = id;
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                if (e.keyCode == KeyCode.Backspace) text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                else if (e.character != '\0') text += e.character;
                e.Use();
            }
            Show(position, text);
            return text;
        }

        public static void DrawTexture(Rect position, Texture2D image) { }

        public static void BeginGroup(Rect position, GUIStyle style) => Push(Abs(position), Vector2.zero);

        public static void EndGroup() => (_offset, _clip) = _stack.Pop();

        /// <summary>
        /// Draws no scrollbars and returns the position unchanged, where Unity updates it from
        /// scrollbar and wheel input.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Push(Abs(position), scrollPosition);
            return scrollPosition;
        }

        public static void EndScrollView() => EndGroup();

        private static void Push(Rect a, Vector2 scroll)
        {
            _stack.Push((_offset, _clip));
            _offset = new Vector2(a.x - scroll.x, a.y - scroll.y);
            _clip = _clip.Intersect(a);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        /// <summary>
        /// Only raises sceneLoaded at once with the given name, loading nothing, where Unity loads
        /// a scene from the build first.
        /// </summary>
        public static void LoadScene(string sceneName) => sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
    }
}
