// Stand-in for Unity's editor API (UnityEditor): inspectors, windows, serialized properties, editor
// GUI, dialogs, prefs, selection and the scene view. Written from the project's calls, not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomEditor : Attribute
    {
        public Type inspectedType; public bool editorForChildClasses;
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
        public CustomEditor(Type inspectedType, bool editorForChildClasses) { this.inspectedType = inspectedType; this.editorForChildClasses = editorForChildClasses; }
    }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class MenuItem : Attribute
    {
        public string menuItem; public bool validate; public int priority;
        public MenuItem(string itemName) : this(itemName, false, 1000) { }
        public MenuItem(string itemName, bool isValidateFunction) : this(itemName, isValidateFunction, 1000) { }
        public MenuItem(string itemName, bool isValidateFunction, int priority) { menuItem = itemName; validate = isValidateFunction; this.priority = priority; }
    }
    [AttributeUsage(AttributeTargets.Method)] public class PreferenceItem : Attribute { public string name; public PreferenceItem(string name) { this.name = name; } }
    [AttributeUsage(AttributeTargets.Class)] public class InitializeOnLoad : Attribute { }

    public enum MessageType { None, Info, Warning, Error }

    public class Editor : ScriptableObject
    {
        internal Object targetRef;
        SerializedObject _so;
        public Object target { get { return targetRef; } }
        /// <summary>
        /// In Unity this array holds every object selected for multi-object editing; this stub
        /// always gives a one-element array holding only the single target.
        /// </summary>
        public Object[] targets { get { return new[] { targetRef }; } }
        public SerializedObject serializedObject { get { if (_so == null) _so = new SerializedObject(targetRef); return _so; } }
        public virtual void OnInspectorGUI() { DrawDefaultInspector(); }
        protected virtual void OnHeaderGUI() { }
        internal void DrawHeader() { OnHeaderGUI(); }
        public bool DrawDefaultInspector()
        {
            foreach (FieldInfo f in Serializer.Fields(targetRef.GetType()))
                if (!f.IsDefined(typeof(HideInInspector), true))
                    GUIScreen.Line("Field " + SerializedProperty.Nicify(f.Name) + " = " + SerializedProperty.Show(f.GetValue(targetRef)));
            // In Unity this returns true when a property was changed in the inspector; this stub
            // always returns false, so callers never see a change reported.
            return false;
        }
        /// <summary>
        /// In Unity this schedules a redraw of the inspector; here the body is empty.
        /// </summary>
        public void Repaint() { }

        /// <summary>The type's own editor, else one for a base type with editorForChildClasses.</summary>
        public static Type EditorTypeFor(Type inspected)
        {
            var editors = SceneRegistry.Types()
                .Where(t => typeof(Editor).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetCustomAttributes<CustomEditor>(false).Select(a => new { t, a })).ToList();
            var own = editors.FirstOrDefault(e => e.a.inspectedType == inspected);
            if (own != null) return own.t;
            for (Type b = inspected.BaseType; b != null; b = b.BaseType)
            {
                var e = editors.FirstOrDefault(x => x.a.inspectedType == b && x.a.editorForChildClasses);
                if (e != null) return e.t;
            }
            return null;
        }
        public static Editor CreateEditor(Object obj)
        {
            Type t = EditorTypeFor(obj.GetType()) ?? typeof(Editor);
            Editor e = (Editor)Activator.CreateInstance(t);
            e.targetRef = obj;
            Messages.Call(e, "OnEnable");
            return e;
        }
    }

    public class EditorWindow : ScriptableObject
    {
        /// <summary>The open windows, in the order they were opened.</summary>
        public static List<EditorWindow> open = new List<EditorWindow>();
        public string title = "";
        public Vector2 minSize, maxSize;
        public Rect position = new Rect(0, 0, 300, 300);

        /// <summary>
        /// In Unity this docks the window next to the desired window types and may take focus; this
        /// stub ignores desiredDockNextTo, and the overloads below ignore utility and focus.
        /// </summary>
        public static T GetWindow<T>(params Type[] desiredDockNextTo) where T : EditorWindow { return (T)GetWindow(typeof(T), false, typeof(T).Name, true); }
        public static EditorWindow GetWindow(Type t, bool utility, string title) { return GetWindow(t, utility, title, true); }
        public static EditorWindow GetWindow(Type t, bool utility, string title, bool focus)
        {
            EditorWindow w = open.FirstOrDefault(x => x.GetType() == t);
            if (w != null) return w;
            w = (EditorWindow)Activator.CreateInstance(t);
            w.title = title;
            open.Add(w);
            Messages.Call(w, "OnEnable");
            return w;
        }
        public void Close()
        {
            if (!open.Remove(this)) return;
            Messages.Call(this, "OnDisable");
            Messages.Call(this, "OnDestroy");
        }
        /// <summary>
        /// In Unity this opens the window on screen; here the body is empty, and the window is only
        /// tracked in the open list by GetWindow.
        /// </summary>
        public void Show() { }
        /// <summary>
        /// In Unity this schedules a redraw of the window; here the body is empty.
        /// </summary>
        public void Repaint() { }
        public void ShowNotification(GUIContent c) { GUIScreen.Line("Notification: " + c.text); }
    }

    /// <summary>Holds a copy of the target's fields until ApplyModifiedProperties writes them back.</summary>
    public class SerializedObject
    {
        internal Object target;
        List<SerializedProperty> props = new List<SerializedProperty>();
        public SerializedObject(Object target) { this.target = target; }
        public SerializedProperty FindProperty(string name)
        {
            var p = props.FirstOrDefault(x => x.name == name);
            if (p != null) return p;
            MemberInfo m = SerializedProperty.Resolve(target.GetType(), name);
            if (m == null) return null;
            p = new SerializedProperty(this, name, m);
            props.Add(p);
            return p;
        }
        public void Update() { foreach (var p in props) p.Read(); }
        public bool ApplyModifiedProperties()
        {
            bool any = false;
            foreach (var p in props) any |= p.Write();
            return any;
        }
    }

    public class SerializedProperty
    {
        SerializedObject owner;
        MemberInfo member;
        object value;
        bool dirty;
        public string name;
        public bool isExpanded;

        internal SerializedProperty(SerializedObject owner, string name, MemberInfo member) { this.owner = owner; this.name = name; this.member = member; Read(); }

        internal static MemberInfo Resolve(Type t, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type b = t; b != null; b = b.BaseType)
            {
                MemberInfo f = b.GetField(name, all | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            if (name.StartsWith("m_"))
            {
                string n = char.ToLowerInvariant(name[2]) + name.Substring(3);
                return (MemberInfo)t.GetProperty(n, all) ?? Resolve(t, n);
            }
            return null;
        }
        public Type type { get { return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType; } }
        internal void Read()
        {
            object v = member is FieldInfo ? ((FieldInfo)member).GetValue(owner.target) : ((PropertyInfo)member).GetValue(owner.target);
            value = Cloner.CopyValue(v, null, 0);
            dirty = false;
        }
        internal bool Write()
        {
            if (!dirty) return false;
            if (member is FieldInfo) ((FieldInfo)member).SetValue(owner.target, value); else ((PropertyInfo)member).SetValue(owner.target, value);
            dirty = false;
            return true;
        }
        internal void Set(object v) { value = v; dirty = true; }
        internal object Get() { return value; }

        public string displayName { get { return Nicify(name.StartsWith("m_") ? name.Substring(2) : name); } }
        public bool boolValue { get { return (bool)value; } set { Set(value); } }
        public Vector3 vector3Value { get { return (Vector3)value; } set { Set(value); } }
        public Quaternion quaternionValue { get { return (Quaternion)value; } set { Set(value); } }
        public int enumValueIndex
        {
            get { return Array.IndexOf(Enum.GetValues(type), value); }
            set { Set(Enum.GetValues(type).GetValue(value)); }
        }
        public int arraySize
        {
            get { var l = value as System.Collections.IList; return l == null ? 0 : l.Count; }
            set
            {
                var l = this.value as System.Collections.IList;
                if (l == null || l.Count == value) return;
                Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = l.Cast<object>().Take(value).ToList();
                while (items.Count < value) items.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
                if (type.IsArray) { Array a = Array.CreateInstance(e, value); for (int i = 0; i < value; i++) a.SetValue(items[i], i); Set(a); }
                else { var n = (System.Collections.IList)Activator.CreateInstance(type); foreach (var i in items) n.Add(i); Set(n); }
            }
        }
        /// <summary>
        /// In Unity, edits to the returned element go back into the array when the owning object is
        /// applied. Here the element is not added to the owner's property list, so
        /// ApplyModifiedProperties never writes its changes back.
        /// </summary>
        public SerializedProperty GetArrayElementAtIndex(int i)
        {
            var p = new SerializedProperty(owner, name + "[" + i + "]", member);
            p.value = ((System.Collections.IList)value)[i];
            return p;
        }

        public static string Nicify(string n)
        {
            n = n.TrimStart('_');
            if (n.Length == 0) return n;
            var s = new System.Text.StringBuilder().Append(char.ToUpperInvariant(n[0]));
            for (int i = 1; i < n.Length; i++) { if (char.IsUpper(n[i]) && !char.IsUpper(n[i - 1])) s.Append(' '); s.Append(n[i]); }
            return s.ToString();
        }
        internal static string Show(object v)
        {
            if (v is float) return GUIScreen.F((float)v);
            if (v is Object) return ((Object)v) ? ((Object)v).name : "None";
            if (v is System.Collections.ICollection && !(v is string)) return "[" + ((System.Collections.ICollection)v).Count + " items]";
            return v == null ? "null" : v.ToString();
        }
        internal static object Parse(string s, Type t, object current)
        {
            if (t == typeof(bool)) return s == null ? !(bool)current : bool.Parse(s);
            if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return GUIScreen.ParseFloat(s);
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s);
            float[] f = s.Split(',').Select(GUIScreen.ParseFloat).ToArray();
            if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
            return current;
        }
    }

    public static class EditorStyles
    {
        public static GUIStyle foldout = new GUIStyle("foldout"), miniButton = new GUIStyle("miniButton"), label = new GUIStyle("label"),
            boldLabel = new GUIStyle("boldLabel"), inspectorDefaultMargins = new GUIStyle("inspectorDefaultMargins");
    }

    public static class EditorGUI
    {
        public static int indentLevel;
        public static int Popup(Rect r, int selected, string[] options, GUIStyle style)
        {
            string v;
            if (GUIScreen.Take("Popup", out v)) selected = Array.IndexOf(options, v);
            GUIScreen.Line("Popup " + string.Join("|", options) + " = " + selected + " " + GUIScreen.R(r));
            return selected;
        }
    }

    public static class EditorGUILayout
    {
        static T Field<T>(string kind, string label, T value, Func<string, T> parse, Func<T, string> show, GUILayoutOption[] o)
        {
            string key = GUIScreen.Key(label, kind), v;
            GUIScreen.Place(o);
            if (GUIScreen.Take(key, out v)) value = parse(v);
            GUIScreen.Line(kind + " [" + key + "] = " + show(value) + (GUI.enabled ? "" : " (disabled)"));
            return value;
        }
        public static bool Foldout(bool state, string label) { return GUIScreen.Toggle("Foldout", label, state, null); }
        public static void Space() { GUIScreen.Space(6); }
        public static void PrefixLabel(string label) { GUILayout.Label(label); }
        public static void LabelField(string label, params GUILayoutOption[] o) { GUILayout.Label(label, o); }
        public static void LabelField(string label, GUIStyle style, params GUILayoutOption[] o) { GUILayout.Label(label, style, o); }
        public static void HelpBox(string message, MessageType type)
        {
            GUIScreen.Place(null);
            GUIScreen.Line("HelpBox " + type + ": " + message);
        }
        public static string TextField(string label, string value, params GUILayoutOption[] o) { return GUIScreen.Text("TextField", label, value, o); }
        public static string TextField(string value, params GUILayoutOption[] o) { return GUIScreen.Text("TextField", null, value, o); }
        public static bool Toggle(string label, bool value, params GUILayoutOption[] o) { return GUIScreen.Toggle("Toggle", label, value, o); }
        public static bool Toggle(bool value, params GUILayoutOption[] o) { return GUIScreen.Toggle("Toggle", null, value, o); }
        public static bool ToggleLeft(string label, bool value, params GUILayoutOption[] o) { return GUIScreen.Toggle("Toggle", label, value, o); }
        public static int IntField(string label, int value, params GUILayoutOption[] o) { return Field("IntField", label, value, s => int.Parse(s, CultureInfo.InvariantCulture), v => v.ToString(), o); }
        public static float FloatField(float value, params GUILayoutOption[] o) { return Field("FloatField", null, value, GUIScreen.ParseFloat, GUIScreen.F, o); }
        public static float FloatField(string label, float value, params GUILayoutOption[] o) { return Field("FloatField", label, value, GUIScreen.ParseFloat, GUIScreen.F, o); }
        public static int IntSlider(string label, int value, int min, int max, params GUILayoutOption[] o)
        {
            return Field("IntSlider", label, value, s => Mathf.Clamp(int.Parse(s, CultureInfo.InvariantCulture), min, max), v => v.ToString(), o);
        }
        public static Vector3 Vector3Field(string label, Vector3 value, params GUILayoutOption[] o)
        {
            return Field("Vector3Field", label, value, s => (Vector3)SerializedProperty.Parse(s, typeof(Vector3), null), v => v.ToString(), o);
        }
        public static Color ColorField(string label, Color value, params GUILayoutOption[] o)
        {
            return Field("ColorField", label, value, s => (Color)SerializedProperty.Parse(s, typeof(Color), null), v => v.ToString(), o);
        }
        public static string TagField(string tag, params GUILayoutOption[] o) { return Field("TagField", null, tag, s => s, v => v, o); }
        public static int LayerField(int layer, params GUILayoutOption[] o) { return Field("LayerField", null, layer, s => int.Parse(s, CultureInfo.InvariantCulture), v => v.ToString(), o); }
        public static bool PropertyField(SerializedProperty p, params GUILayoutOption[] o) { return PropertyField(p, new GUIContent(p.displayName), o); }
        public static bool PropertyField(SerializedProperty p, GUIContent label, params GUILayoutOption[] o)
        {
            object v = Field("Property", label.text, p.Get(), s => SerializedProperty.Parse(s, p.type, p.Get()), SerializedProperty.Show, o);
            if (!Equals(v, p.Get())) p.Set(v);
            return false;
        }
        public static void BeginHorizontal(params GUILayoutOption[] o) { GUIScreen.Begin(true, o); }
        /// <summary>
        /// In Unity the style draws the group's background and sets its padding; this stub ignores
        /// it.
        /// </summary>
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] o) { GUIScreen.Begin(true, o); }
        public static void EndHorizontal() { GUIScreen.End(); }
        public static Rect BeginVertical(params GUILayoutOption[] o)
        {
            Rect r = GUIScreen.Begin(false, o);
            GUIScreen.Line("BeginVertical " + GUIScreen.R(r));
            return r;
        }
        public static Rect BeginVertical(GUIStyle style, params GUILayoutOption[] o) { return BeginVertical(o); }
        public static void EndVertical() { GUIScreen.End(); }
        /// <summary>
        /// In Unity this returns the scroll position after the user has scrolled; this stub always
        /// returns pos unchanged.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 pos, params GUILayoutOption[] o) { GUIScreen.Begin(false, o, true); return pos; }
        public static Vector2 BeginScrollView(Vector2 pos, GUIStyle style, params GUILayoutOption[] o) { return BeginScrollView(pos, o); }
        public static void EndScrollView() { GUIScreen.End(); }
    }
}
