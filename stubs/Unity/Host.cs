// The host's controls for the Unity stand-in: sets up folders, runs the player loop, menu items,
// windows, inspectors, the scene view and imports, and reads back the text screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public static class Host
    {
        static Object inspected;
        static List<Editor> inspectors = new List<Editor>();

        /// <summary>The project folder (current directory, Assets under it) and the game folder
        /// (its StreamingAssets) and a folder for persistent data.</summary>
        public static void SetFolders(string project, string game, string persistent)
        {
            Directory.CreateDirectory(project + "/Assets");
            Directory.SetCurrentDirectory(project);
            Application.dataPath = Path.GetFullPath(project).Replace('\\', '/') + "/Assets";
            Application.streamingAssetsPath = Path.GetFullPath(game).Replace('\\', '/') + "/StreamingAssets";
            Application.persistentDataPath = Path.GetFullPath(persistent).Replace('\\', '/');
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        /// <summary>Empties the scene, assets, prefs, windows, selection, input and logs.</summary>
        public static void Reset()
        {
            foreach (EditorWindow w in EditorWindow.open.ToList()) w.Close();
            foreach (Editor e in inspectors) Messages.Call(e, "OnDisable");
            inspectors.Clear();
            inspected = null;
            SceneRegistry.ClearScene();
            AssetDatabase.assets.Clear();
            AssetBundle.built.Clear();
            EditorPrefs.values.Clear();
            Selection.objects = new Object[0];
            GUIScreen.pending.Clear();
            EditorUtility.dialogAnswers.Clear();
            EditorUtility.panelAnswers.Clear();
            EditorUtility.dialogs.Clear();
            UnityEngine.Input.axes.Clear();
            UnityEngine.Input.mousePosition = Vector3.zero;
            UnityEngine.Input.EndFrame();
            UnityEngine.Screen.fullScreen = false;
            Event.current = new Event();
            Application.isPlaying = false;
            Time.time = 0;
            SceneView.lastActiveSceneView = new SceneView { title = "Scene" };
            ClearScreen();
        }

        static IEnumerable<Type> AllTypes()
        {
            return SceneRegistry.Types();
        }

        public static void InitializeOnLoad()
        {
            foreach (Type t in AllTypes().Where(t => t.IsDefined(typeof(InitializeOnLoad), false)))
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        }

        static string MenuPath(string item)
        {
            int i = item.LastIndexOf(' ');
            return i > 0 && "%#&_".IndexOf(item[i + 1]) >= 0 ? item.Substring(0, i) : item;
        }

        /// <summary>Runs a menu item by its path, its validate function first; false when refused
        /// or unknown.</summary>
        public static bool ExecuteMenuItem(string path)
        {
            var items = AllTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .SelectMany(m => m.GetCustomAttributes<MenuItem>().Select(a => new { m, a })).Where(x => MenuPath(x.a.menuItem) == path).ToList();
            var validate = items.FirstOrDefault(x => x.a.validate);
            var run = items.FirstOrDefault(x => !x.a.validate);
            if (run == null) { GUIScreen.lines.Add("Menu item not found: " + path); return false; }
            if (validate != null && !(bool)validate.m.Invoke(null, null)) { GUIScreen.lines.Add("Menu item disabled: " + path); return false; }
            GUIScreen.lines.Add("Menu: " + path);
            Invoke(run.m, null);
            SceneRegistry.FlushDestroys();
            return true;
        }

        /// <summary>Whether the menu item's validate function lets it run.</summary>
        public static bool MenuItemEnabled(string path)
        {
            var v = AllTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(m => m.GetCustomAttributes<MenuItem>().Any(a => a.validate && MenuPath(a.menuItem) == path));
            return v == null || (bool)v.Invoke(null, null);
        }

        static void Invoke(MethodInfo m, object target)
        {
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        /// <summary>Queues input for a control by its label: a value to type, or null to press.</summary>
        public static void Input(string label, string value = null) { GUIScreen.pending.Add(new KeyValuePair<string, string>(label, value)); }
        public static void Press(string label) { Input(label, null); }

        /// <summary>Sets Event.current for the next passes.</summary>
        public static void SetEvent(EventType type, Vector2 mouse, int button = 0, EventModifiers modifiers = EventModifiers.None)
        {
            Event.current = new Event { type = type, mousePosition = mouse, button = button, modifiers = modifiers };
        }

        static void Pass(string title, Action draw)
        {
            GUIScreen.BeginPass(title);
            draw();
            SceneRegistry.FlushDestroys();
        }

        /// <summary>An event is handled by one host pass, then the screen repaints.</summary>
        static void EndEvent() { Event.current = new Event { mousePosition = Event.current.mousePosition }; }

        /// <summary>One OnGUI pass of every open window.</summary>
        public static void DrawWindows()
        {
            foreach (EditorWindow w in EditorWindow.open.ToList())
                if (EditorWindow.open.Contains(w)) Pass("Window " + w.title, () => Messages.Call(w, "OnGUI"));
            EndEvent();
        }

        /// <summary>Editor ticks, dt seconds apart: Update and OnInspectorUpdate of the open windows,
        /// and Update of [ExecuteInEditMode] scripts.</summary>
        public static void EditorTicks(int count, float dt)
        {
            for (int i = 0; i < count; i++)
            {
                EditorApplication.timeSinceStartup += dt;
                foreach (EditorWindow w in EditorWindow.open.ToList()) { Messages.Call(w, "OnInspectorUpdate"); Messages.Call(w, "Update"); }
                if (!Application.isPlaying)
                    foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m.enabled && m.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                        Messages.Call(mb, "Update");
            }
        }

        /// <summary>Selects an object; the inspectors follow on the next inspector pass.</summary>
        public static void Select(params Object[] objects)
        {
            Selection.objects = objects;
        }

        static void SyncInspectors()
        {
            for (int i = 0; i < 3 && Sync(); i++) { }
        }

        /// <summary>Builds the selection's editors; true when that changed the selection.</summary>
        static bool Sync()
        {
            Object sel = Selection.activeObject;
            if (sel is Component) sel = ((Component)sel).gameObject;
            if (ReferenceEquals(sel, inspected) && inspectors.All(e => Object.Alive(e.target))) return false;
            foreach (Editor e in inspectors) Messages.Call(e, "OnDisable");
            inspectors.Clear();
            inspected = sel;
            if (sel == null) return false;
            GameObject go = sel as GameObject;
            if (go == null) inspectors.Add(Editor.CreateEditor(sel));
            else
            {
                inspectors.Add(Editor.CreateEditor(go));
                foreach (Component c in go.components.ToList())
                    if (Object.Alive(c))
                        inspectors.Add(Editor.CreateEditor(c));
            }
            Object now = Selection.activeObject is Component ? ((Component)Selection.activeObject).gameObject : Selection.activeObject;
            return !ReferenceEquals(now, sel);
        }

        /// <summary>One pass of the inspector of the selected object: its header, then each
        /// component's editor. A change calls OnValidate on the object's scripts.</summary>
        public static void DrawInspector()
        {
            SyncInspectors();
            Object shown = inspected;
            foreach (Editor e in inspectors.ToList())
            {
                if (!Object.Alive(e.target) || !ReferenceEquals(shown, inspected)) continue;
                Pass("Inspector " + e.target.GetType().Name + " " + e.target.name, () =>
                {
                    if (e.target is GameObject) e.DrawHeader(); else e.OnInspectorGUI();
                    GameObject owner = e.target is Component ? ((Component)e.target).gameObject : e.target as GameObject;
                    if (GUI.changed && owner != null)
                        foreach (MonoBehaviour mb in owner.GetComponents<MonoBehaviour>()) Messages.Call(mb, "OnValidate");
                });
                SyncInspectors();
            }
            EndEvent();
        }

        /// <summary>One scene view pass: OnDrawGizmos of the scene, the inspectors' OnSceneGUI,
        /// then onSceneGUIDelegate.</summary>
        public static void DrawSceneView()
        {
            SceneView sv = SceneView.lastActiveSceneView;
            Camera.current = sv.camera;
            Gizmos.drawn.Clear();
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>()) Messages.Call(mb, "OnDrawGizmos");
            SyncInspectors();
            Pass("Scene view", () =>
            {
                foreach (Editor e in inspectors.ToList()) if (Object.Alive(e.target)) Messages.Call(e, "OnSceneGUI");
                if (SceneView.onSceneGUIDelegate != null) SceneView.onSceneGUIDelegate(sv);
            });
            foreach (string g in Gizmos.drawn) GUIScreen.lines.Add("  " + g);
            Camera.current = null;
            EndEvent();
        }

        /// <summary>The hierarchy rows (scene objects) and project rows (assets under Assets).</summary>
        public static void DrawRows()
        {
            Pass("Hierarchy", () =>
            {
                int row = 0;
                foreach (GameObject g in SceneRegistry.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject))
                {
                    GUIScreen.Line("Row " + g.name);
                    if (EditorApplication.hierarchyWindowItemOnGUI != null) EditorApplication.hierarchyWindowItemOnGUI(g.GetInstanceID(), new Rect(0, row++ * 16, 300, 16));
                }
            });
            Pass("Project", () =>
            {
                int row = 0;
                foreach (string f in Directory.GetFiles("Assets", "*", SearchOption.AllDirectories).Select(p => p.Replace('\\', '/')).OrderBy(p => p))
                {
                    GUIScreen.Line("Row " + f);
                    if (EditorApplication.projectWindowItemOnGUI != null) EditorApplication.projectWindowItemOnGUI(AssetDatabase.AssetPathToGUID(f), new Rect(0, row++ * 16, 300, 16));
                }
            });
        }

        /// <summary>One pass of a Preferences pane by its name.</summary>
        public static void DrawPreferences(string name)
        {
            MethodInfo m = AllTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .FirstOrDefault(x => x.GetCustomAttributes<PreferenceItem>().Any(a => a.name == name));
            Pass("Preferences " + name, () => Invoke(m, null));
        }

        /// <summary>Imports a model asset at path: the AssetPostprocessors' OnPreprocessModel run
        /// on its importer, and the model is kept as the asset.</summary>
        public static ModelImporter ImportModel(string path, GameObject model)
        {
            ModelImporter importer = new ModelImporter { assetPath = path };
            foreach (Type t in AllTypes().Where(t => typeof(AssetPostprocessor).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(AssetPostprocessor)))
            {
                AssetPostprocessor p = (AssetPostprocessor)Activator.CreateInstance(t);
                p.assetImporter = importer;
                Messages.Call(p, "OnPreprocessModel");
            }
            if (model != null)
            {
                model.name = Path.GetFileNameWithoutExtension(path);
                AssetDatabase.CreateAsset(model, path);
            }
            return importer;
        }

        /// <summary>Builds an in-memory GameObject as an asset (not in the scene).</summary>
        public static GameObject NewAsset(string name)
        {
            bool prev = SceneRegistry.creatingAsset;
            SceneRegistry.creatingAsset = true;
            GameObject g = new GameObject(name);
            SceneRegistry.creatingAsset = prev;
            return g;
        }

        /// <summary>Plays frames of dt seconds: Awake, Start, Update, due Invokes, then Destroys.</summary>
        public static void Play(int frames, float dt = 0.02f)
        {
            Application.isPlaying = true;
            Time.deltaTime = dt;
            for (int f = 0; f < frames; f++)
            {
                var live = Object.FindObjectsOfType<MonoBehaviour>().ToList();
                foreach (var mb in live.Where(m => !m.awoken)) { mb.awoken = true; Messages.Call(mb, "Awake"); Messages.Call(mb, "OnEnable"); }
                foreach (var mb in live.Where(m => !m.started && m.enabled && Object.Alive(m))) { mb.started = true; Messages.Call(mb, "Start"); }
                foreach (var mb in live.Where(m => m.enabled && Object.Alive(m) && m.gameObject.activeInHierarchy)) Messages.Call(mb, "Update");
                Time.time += dt;
                foreach (var mb in live.Where(m => Object.Alive(m)))
                    foreach (var inv in mb.invokes.Where(i => i.time <= Time.time).ToList())
                    {
                        if (inv.repeat > 0) inv.time += inv.repeat; else mb.invokes.Remove(inv);
                        Messages.Call(mb, inv.method);
                    }
                SceneRegistry.FlushDestroys();
                UnityEngine.Input.EndFrame();
            }
        }
        public static void Stop() { Application.isPlaying = false; }

        /// <summary>Clears the screen text, the log and the gizmo record.</summary>
        public static void ClearScreen() { GUIScreen.lines.Clear(); UnityEngine.Debug.messages.Clear(); }
        public static string Screen { get { return string.Join("\n", GUIScreen.lines); } }
    }
}
