// Stand-in for Unity's IMGUI (UnityEngine): a text screen. Each control appends one line, is laid
// out in rows of a fixed height, and returns its value unless the host gave input for its label.
// Written from the project's calls, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16
    }
    [Flags] public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8 }

    public class Event
    {
        public static Event current = new Event();
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        public int button;
        public EventModifiers modifiers;
        public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }
        public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }
        public void Use() { type = EventType.Used; }
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
        public static GUIContent none { get { return new GUIContent(); } }
        public override string ToString() { return text != "" ? text : image != null ? "[" + image.name + "]" : tooltip; }
    }

    public class GUIStyleState { public Texture2D background; }

    public class GUIStyle
    {
        public string name = "";
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
        public GUIStyleState normal = new GUIStyleState();
        public bool stretchHeight;
        public float fixedHeight, fixedWidth;
        public GUIStyle() { }
        public GUIStyle(string name) { this.name = name; }
        /// <summary>
        /// Copies only the name, fixed sizes, background and border, so padding, margin and
        /// stretchHeight keep their defaults, whereas Unity's copy constructor copies every
        /// setting.
        /// </summary>
        public GUIStyle(GUIStyle other) { name = other.name; fixedHeight = other.fixedHeight; fixedWidth = other.fixedWidth; normal.background = other.normal.background; border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom); }
        public static GUIStyle none { get { return new GUIStyle("none"); } }
        /// <summary>
        /// Makes a bare style of that name, whereas Unity looks the name up in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle(name); }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle("label"), box = new GUIStyle("box"), button = new GUIStyle("button");
        /// <summary>
        /// Returns a new bare style on every call instead of the skin's own named style, as Unity
        /// does.
        /// </summary>
        public GUIStyle GetStyle(string name) { return new GUIStyle(name); }
    }

    public class GUILayoutOption
    {
        internal string kind; internal float value;
        internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
    }

    /// <summary>The text screen: lines, layout groups and the host's pending input.</summary>
    public static class GUIScreen
    {
        public const float RowHeight = 18, Spacing = 2, DefaultWidth = 300, HorizontalWidth = 100;
        public static List<string> lines = new List<string>();
        /// <summary>Host input by control label; a null value presses a button or flips a toggle.</summary>
        public static List<KeyValuePair<string, string>> pending = new List<KeyValuePair<string, string>>();
        public static Rect lastRect;
        static string labelBefore;

        class Group { public bool horizontal; public float x0, y0, cx, cy, w, h, width, ox, oy; public Rect outer; public bool scroll, area; }
        static Stack<Group> groups = new Stack<Group>();

        /// <summary>Starts one pass of a window or inspector.</summary>
        public static void BeginPass(string title)
        {
            groups.Clear();
            groups.Push(new Group { width = DefaultWidth });
            labelBefore = null;
            GUI.changed = false;
            GUI.enabled = true;
            lines.Add("== " + title);
        }

        static string Norm(string s) { return (s ?? "").Replace("\n", " ").Trim(); }

        internal static string Key(string label, string kind)
        {
            if (!string.IsNullOrEmpty(Norm(label))) { labelBefore = null; return Norm(label); }
            string k = labelBefore ?? kind;
            labelBefore = null;
            return k;
        }
        internal static void Label(string text) { labelBefore = Norm(text); }

        internal static bool Take(string key, out string value)
        {
            value = null;
            int i = pending.FindIndex(p => Norm(p.Key) == key);
            if (i < 0) return false;
            value = pending[i].Value;
            pending.RemoveAt(i);
            GUI.changed = true;
            return true;
        }

        public static void Line(string text) { lines.Add(new string(' ', 2 * (groups.Count - 1)) + text); }

        static float Opt(GUILayoutOption[] o, string kind, float def)
        {
            var f = o == null ? null : o.FirstOrDefault(x => x.kind == kind);
            return f == null ? def : f.value;
        }

        internal static Rect Place(GUILayoutOption[] options, float defHeight = RowHeight)
        {
            Group g = groups.Peek();
            float h = Opt(options, "Height", defHeight);
            Rect r;
            if (g.horizontal)
            {
                float w = Opt(options, "Width", HorizontalWidth);
                r = new Rect(g.cx, g.y0, w, h);
                g.cx += w + Spacing; g.w = g.cx - g.x0; g.h = Math.Max(g.h, h);
            }
            else
            {
                r = new Rect(g.x0, g.cy, Opt(options, "Width", g.width), h);
                g.cy += h + Spacing; g.h = g.cy - g.y0; g.w = Math.Max(g.w, r.width);
            }
            lastRect = r;
            return r;
        }

        internal static void Space(float pixels)
        {
            Group g = groups.Peek();
            if (g.horizontal) { g.cx += pixels; g.w = g.cx - g.x0; }
            else { g.cy += pixels; g.h = g.cy - g.y0; }
        }

        internal static Rect Begin(bool horizontal, GUILayoutOption[] options, bool scroll = false)
        {
            Group p = groups.Peek();
            float x = p.horizontal ? p.cx : p.x0, y = p.horizontal ? p.y0 : p.cy;
            float width = Opt(options, "Width", p.horizontal ? Math.Max(HorizontalWidth, p.width - (p.cx - p.x0)) : p.width);
            Group g = new Group { horizontal = horizontal, x0 = x, y0 = y, cx = x, cy = y, width = width, scroll = scroll, ox = p.ox, oy = p.oy };
            if (scroll) { g.outer = new Rect(x, y, width, 0); g.x0 = g.y0 = g.cx = g.cy = 0; g.ox += x; g.oy += y; }
            labelBefore = null;
            groups.Push(g);
            return new Rect(x, y, width, 0);
        }

        internal static Rect End()
        {
            Group g = groups.Pop();
            labelBefore = null;
            Rect r = g.scroll ? new Rect(g.outer.x, g.outer.y, g.width, g.h) : new Rect(g.x0, g.y0, g.horizontal ? g.w : g.width, g.h);
            Group p = groups.Peek();
            if (p.horizontal) { p.cx = r.x + r.width + Spacing; p.w = p.cx - p.x0; p.h = Math.Max(p.h, r.height); }
            else { p.cy = r.y + r.height + Spacing; p.h = p.cy - p.y0; }
            lastRect = r;
            return r;
        }

        internal static void BeginArea(Rect r)
        {
            Group p = groups.Peek();
            groups.Push(new Group { x0 = r.x, y0 = r.y, cx = r.x, cy = r.y, width = r.width, area = true, ox = p.ox, oy = p.oy });
        }
        internal static void EndArea() { if (groups.Count > 1) groups.Pop(); }

        /// <summary>Whether this pass's event is a mouse down inside r (a rect of the current
        /// group); the control then takes the event.</summary>
        internal static bool Clicked(Rect r)
        {
            Group g = groups.Peek();
            Event e = Event.current;
            if (e.type != EventType.MouseDown || !new Rect(r.x + g.ox, r.y + g.oy, r.width, r.height).Contains(e.mousePosition)) return false;
            e.Use();
            GUI.changed = true;
            return true;
        }

        internal static string F(float f) { return f.ToString("0.###", CultureInfo.InvariantCulture); }
        internal static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        internal static string R(Rect r) { return "(" + F(r.x) + "," + F(r.y) + "," + F(r.width) + "," + F(r.height) + ")"; }
        internal static string Tex(Texture t) { return t == null ? "none" : t.name; }

        internal static bool Toggle(string kind, string label, bool value, GUILayoutOption[] options)
        {
            string key = Key(label, kind), v;
            Rect r = Place(options);
            if (Take(key, out v)) value = v == null ? !value : bool.Parse(v);
            else if (Clicked(r)) value = !value;
            Line(kind + " [" + key + "] = " + value + " " + R(r));
            return value;
        }
        internal static string Text(string kind, string label, string value, GUILayoutOption[] options)
        {
            string key = Key(label, kind), v;
            Place(options);
            if (Take(key, out v)) value = v ?? "";
            Line(kind + " [" + key + "] = " + value + (GUI.enabled ? "" : " (disabled)"));
            return value;
        }
    }

    public static class GUI
    {
        public static bool changed, enabled = true;
        public static Color color = Color.white, backgroundColor = Color.white;
        public static GUISkin skin = new GUISkin();
        public static void Box(Rect r, Texture image, GUIStyle style) { GUIScreen.Line("Box " + GUIScreen.Tex(image) + " " + GUIScreen.R(r)); }
        public static void Box(Rect r, string text) { GUIScreen.Line("Box " + text + " " + GUIScreen.R(r)); }
        public static void Label(Rect r, string text) { GUIScreen.Line("Label " + text + " " + GUIScreen.R(r)); }
        public static void DrawTexture(Rect r, Texture image) { GUIScreen.Line("Texture " + GUIScreen.Tex(image) + " " + GUIScreen.R(r)); }
        /// <summary>
        /// The slider never reacts to the mouse: only host input under the key "VerticalSlider"
        /// changes it, clamped into the range, unlike Unity, where dragging the thumb moves it.
        /// </summary>
        public static float VerticalSlider(Rect r, float value, float top, float bottom)
        {
            string v;
            if (GUIScreen.Take("VerticalSlider", out v)) value = Mathf.Clamp(GUIScreen.ParseFloat(v), Mathf.Min(top, bottom), Mathf.Max(top, bottom));
            GUIScreen.Line("VerticalSlider = " + GUIScreen.F(value) + " " + GUIScreen.R(r));
            return value;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption("Width", w); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption("Height", h); }
        /// <summary>
        /// MinWidth and ExpandWidth build options that Place never reads, since it only looks at
        /// Width and Height; Unity's layout applies them.
        /// </summary>
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption("MinWidth", w); }
        public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption("ExpandWidth", e ? 1 : 0); }

        public static void Label(string text, params GUILayoutOption[] o) { Label(new GUIContent(text), GUIStyle.none, o); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { Label(new GUIContent(text), style, o); }
        /// <summary>
        /// The style only decides whether the line is marked highlighted, by a nonzero border;
        /// Unity draws the label with it.
        /// </summary>
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] o)
        {
            Rect r = GUIScreen.Place(o);
            bool boxed = style != null && style.border.left + style.border.right + style.border.top + style.border.bottom > 0;
            GUIScreen.Line("Label " + content + (boxed ? " (highlighted)" : "") + " " + GUIScreen.R(r));
            GUIScreen.Label(content.text);
        }
        public static bool Button(string text, params GUILayoutOption[] o) { return Button(new GUIContent(text), GUIStyle.none, o); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] o) { return Button(new GUIContent(image), style, o); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] o)
        {
            string key = GUIScreen.Key(content.text != "" ? content.text : content.image != null ? content.image.name : "", "Button"), v;
            Rect r = GUIScreen.Place(o);
            bool pressed = GUIScreen.Take(key, out v) || GUIScreen.Clicked(r);
            GUIScreen.Line("Button [" + key + "]" + (GUI.enabled ? "" : " (disabled)") + " " + GUIScreen.R(r));
            // A disabled button still consumes pending input and the click before reporting false;
            // in Unity a disabled control does not respond to the mouse at all.
            return pressed && GUI.enabled;
        }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) { return GUIScreen.Toggle("Toggle", text, value, o); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] o) { return GUIScreen.Toggle("Toggle", text, value, o); }
        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] o)
        {
            return GUIScreen.Toggle("Toggle", content.text != "" ? content.text : content.tooltip, value, o);
        }
        /// <summary>
        /// xCount is ignored and clicks are not tested: the selection changes only when the host
        /// gives input keyed by an entry's text, whereas Unity lays the buttons out in xCount
        /// columns.
        /// </summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] o)
        {
            string v;
            GUIScreen.Place(o);
            for (int i = 0; i < texts.Length; i++)
                if (GUIScreen.Take(texts[i], out v)) selected = i;
            GUIScreen.Line("SelectionGrid " + string.Join(" | ", texts.Select((t, i) => i == selected ? "*" + t + "*" : t)));
            return selected;
        }
        public static void Box(string text, params GUILayoutOption[] o)
        {
            Rect r = GUIScreen.Place(o);
            GUIScreen.Line("Box " + text + " " + GUIScreen.R(r));
        }
        public static void Space(float pixels) { GUIScreen.Space(pixels); }
        /// <summary>
        /// Empty here, so later controls are not pushed along as they are in Unity.
        /// </summary>
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { GUIScreen.Begin(true, o); }
        public static void EndHorizontal() { GUIScreen.End(); }
        public static void BeginVertical(params GUILayoutOption[] o) { GUIScreen.Begin(false, o); }
        public static void EndVertical() { GUIScreen.End(); }
        public static void BeginArea(Rect r) { GUIScreen.BeginArea(r); }
        public static void EndArea() { GUIScreen.EndArea(); }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect() { return GUIScreen.lastRect; }
    }
}
