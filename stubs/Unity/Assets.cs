// Stand-in for Unity's editor services (UnityEditor): asset database over the project folder,
// prefabs, bundles, selection, dialogs, prefs, scenes, scene view, drag and drop and importers.
// Written from the project's calls, not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>A folder of the project, as the project view selects it.</summary>
    public class DefaultAsset : Object { }

    /// <summary>Assets by project path ("Assets/..."), kept in memory, with a file on disk each.</summary>
    public static class AssetDatabase
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static Dictionary<Object, string[]> labels = new Dictionary<Object, string[]>();
        static Dictionary<string, string> guids = new Dictionary<string, string>();

        static string Norm(string p) { return p.Replace('\\', '/').TrimEnd('/'); }

        /// <summary>Keeps obj at path and writes a placeholder file there unless one exists.</summary>
        public static void CreateAsset(Object obj, string path)
        {
            path = Norm(path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!File.Exists(path)) File.WriteAllText(path, "stand-in asset: " + obj.GetType().Name + "\n");
            if (obj is GameObject) SceneRegistry.MarkAsset((GameObject)obj, true);
            if (obj.name == "") obj.name = Path.GetFileNameWithoutExtension(path);
            assets[path] = obj;
        }

        public static Object LoadMainAssetAtPath(string path)
        {
            path = Norm(path);
            Object o;
            if (assets.TryGetValue(path, out o) && Object.Alive(o)) return o;
            if (Directory.Exists(path)) return Keep(path, new DefaultAsset { name = Path.GetFileName(path) });
            if (!File.Exists(path)) return null;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (".png .jpg .psd .tga .tif .tiff ".Contains(ext + " "))
            {
                Texture2D t = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                t.LoadImage(File.ReadAllBytes(path));
                return Keep(path, t);
            }
            if (ext == ".mat") return Keep(path, new Material { name = Path.GetFileNameWithoutExtension(path) });
            return null;
        }
        static Object Keep(string path, Object o) { assets[path] = o; return o; }
        public static Object LoadAssetAtPath(string path, Type type) { Object o = LoadMainAssetAtPath(path); return type.IsInstanceOfType(o) ? o : null; }

        public static string GetAssetPath(Object obj)
        {
            if (!Object.Alive(obj)) return "";
            Object root = obj;
            if (obj is Component) root = ((Component)obj).gameObject;
            if (root is GameObject) root = ((GameObject)root).transform.root.gameObject;
            foreach (var kv in assets) if (ReferenceEquals(kv.Value, root)) return kv.Key;
            return "";
        }
        public static string GetAssetOrScenePath(Object obj) { return GetAssetPath(obj); }
        public static bool Contains(Object obj) { return GetAssetPath(obj) != ""; }

        public static string CreateFolder(string parent, string name)
        {
            Directory.CreateDirectory(Norm(parent) + "/" + name);
            return AssetPathToGUID(Norm(parent) + "/" + name);
        }

        public static string MoveAsset(string from, string to)
        {
            from = Norm(from); to = Norm(to);
            if (!File.Exists(from) && !Directory.Exists(from)) return "Source asset not found: " + from;
            if (File.Exists(to) || Directory.Exists(to)) return "Destination already exists: " + to;
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            if (Directory.Exists(from)) Directory.Move(from, to); else File.Move(from, to);
            foreach (string key in assets.Keys.Where(k => k == from || k.StartsWith(from + "/")).ToList())
            {
                assets[to + key.Substring(from.Length)] = assets[key];
                assets.Remove(key);
            }
            return "";
        }

        /// <summary>Moves the file or folder into the project's .Trash folder.</summary>
        public static bool MoveAssetToTrash(string path)
        {
            path = Norm(path);
            if (!File.Exists(path) && !Directory.Exists(path)) return false;
            string trash = ".Trash/" + DateTime.Now.Ticks + "_" + Path.GetFileName(path);
            Directory.CreateDirectory(".Trash");
            if (Directory.Exists(path)) Directory.Move(path, trash); else File.Move(path, trash);
            foreach (string key in assets.Keys.Where(k => k == path || k.StartsWith(path + "/")).ToList()) assets.Remove(key);
            return true;
        }

        public static void Refresh() { }
        public static string[] GetLabels(Object obj) { string[] l; return labels.TryGetValue(obj, out l) ? l : new string[0]; }
        public static void SetLabels(Object obj, string[] l) { labels[obj] = l; }
        public static string AssetPathToGUID(string path)
        {
            path = Norm(path);
            string g;
            if (!guids.TryGetValue(path, out g)) guids[path] = g = Guid.NewGuid().ToString("N");
            return g;
        }
        public static string GUIDToAssetPath(string guid) { return guids.FirstOrDefault(kv => kv.Value == guid).Key ?? ""; }
        public static string GenerateUniqueAssetPath(string path)
        {
            path = Norm(path);
            string dir = Path.GetDirectoryName(path).Replace('\\', '/'), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
            string p = path;
            for (int i = 1; File.Exists(p) || assets.ContainsKey(p); i++) p = dir + "/" + name + " " + i + ext;
            return p;
        }
    }

    public enum ReplacePrefabOptions { Default = 0, ConnectToPrefab = 1, ReplaceNameBased = 2 }

    /// <summary>Prefab assets are GameObject trees in the asset database; instances keep a link.</summary>
    public static class PrefabUtility
    {
        static Dictionary<GameObject, GameObject> links = new Dictionary<GameObject, GameObject>();

        static GameObject Go(Object o) { return o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null; }
        static string PathIn(Transform t, Transform root) { return t == root ? "" : (t.parent == root ? "" : PathIn(t.parent, root) + "/") + t.name; }
        static Object Counterpart(Object o, GameObject go, GameObject instRoot, GameObject prefab)
        {
            string p = PathIn(go.transform, instRoot.transform);
            Transform t = p == "" ? prefab.transform : prefab.transform.Find(p);
            if (t == null) return null;
            return o is Component ? (Object)t.GetComponent(o.GetType()) : t.gameObject;
        }

        public static Object GetPrefabParent(Object obj)
        {
            GameObject go = Go(obj);
            if (!Object.Alive(go)) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                GameObject prefab;
                if (links.TryGetValue(t.gameObject, out prefab) && Object.Alive(prefab)) return Counterpart(obj, go, t.gameObject, prefab);
            }
            return null;
        }
        public static Object GetPrefabObject(Object obj)
        {
            GameObject go = Go(obj);
            if (!Object.Alive(go)) return null;
            if (go.isAsset && AssetDatabase.GetAssetPath(go) != "") return go.transform.root.gameObject;
            Object parent = GetPrefabParent(go);
            return parent == null ? null : ((GameObject)parent).transform.root.gameObject;
        }

        public static Object CreateEmptyPrefab(string path)
        {
            bool prev = SceneRegistry.creatingAsset;
            SceneRegistry.creatingAsset = true;
            GameObject g = new GameObject(Path.GetFileNameWithoutExtension(path));
            SceneRegistry.creatingAsset = prev;
            AssetDatabase.CreateAsset(g, path);
            return g;
        }
        public static GameObject CreatePrefab(string path, GameObject go)
        {
            GameObject p = (GameObject)CreateEmptyPrefab(path);
            return ReplacePrefab(go, p, ReplacePrefabOptions.Default);
        }

        public static GameObject ReplacePrefab(GameObject go, Object targetPrefab) { return ReplacePrefab(go, targetPrefab, ReplacePrefabOptions.Default); }
        public static GameObject ReplacePrefab(GameObject go, Object targetPrefab, ReplacePrefabOptions options)
        {
            GameObject prefab = Go(targetPrefab);
            bool prev = SceneRegistry.creatingAsset;
            SceneRegistry.creatingAsset = true;
            Cloner.CopyTree(go, prefab, new Dictionary<object, object>());
            SceneRegistry.creatingAsset = prev;
            prefab.name = Path.GetFileNameWithoutExtension(AssetDatabase.GetAssetPath(prefab));
            if (options == ReplacePrefabOptions.ConnectToPrefab) links[go] = prefab;
            return prefab;
        }

        public static Object InstantiatePrefab(Object target)
        {
            GameObject prefab = Go(target);
            if (!Object.Alive(prefab)) return null;
            GameObject inst = (GameObject)Cloner.Instantiate(prefab, false);
            links[inst] = prefab;
            return inst;
        }
        public static bool RevertPrefabInstance(GameObject go)
        {
            GameObject prefab;
            if (!links.TryGetValue(go, out prefab)) return false;
            Vector3 p = go.transform.position; Quaternion r = go.transform.rotation;
            Cloner.CopyTree(prefab, go, new Dictionary<object, object>());
            go.transform.position = p; go.transform.rotation = r;
            return true;
        }
    }

    [Flags] public enum BuildAssetBundleOptions { None = 0, CollectDependencies = 1, CompleteAssets = 2, UncompressedAssetBundle = 4096 }

    public static class BuildPipeline
    {
        /// <summary>Writes the bundle file (its names) and keeps copies of the assets for
        /// AssetBundle.CreateFromFile in this process.</summary>
        public static bool BuildAssetBundleExplicitAssetNames(Object[] assets, string[] names, string path, BuildAssetBundleOptions options)
        {
            string full = Path.GetFullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllLines(full, new[] { "stand-in asset bundle" }.Concat(names));
            Object[] copies = assets.Select(a => a is GameObject ? AssetBundle.AssetCopy((GameObject)a) : a).ToArray();
            AssetBundle.built[full] = new KeyValuePair<string[], Object[]>(names, copies);
            return true;
        }
    }

    [Flags] public enum SelectionMode { Unfiltered = 0, TopLevel = 1, Deep = 2, ExcludePrefab = 4, Editable = 8, Assets = 16, DeepAssets = 32 }

    public static class Selection
    {
        public static Object[] objects = new Object[0];
        public static Object activeObject
        {
            get { return objects.Length > 0 && Object.Alive(objects[0]) ? objects[0] : null; }
            set { objects = Object.Alive(value) ? new[] { value } : new Object[0]; }
        }
        public static GameObject activeGameObject
        {
            get { Object o = activeObject; return o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null; }
            set { activeObject = value; }
        }
        public static Transform activeTransform
        {
            get { GameObject g = activeGameObject; return g != null && !g.isAsset ? g.transform : null; }
            set { activeObject = value == null ? null : value.gameObject; }
        }
        public static Object[] GetFiltered(Type type, SelectionMode mode)
        {
            return objects.Where(o => Object.Alive(o) && type.IsInstanceOfType(o) && ((mode & SelectionMode.Assets) == 0 || AssetDatabase.Contains(o))).ToArray();
        }
    }

    /// <summary>Dialogs print their text and return the host's answer (default: the first button).</summary>
    public static class EditorUtility
    {
        public static Queue<bool> dialogAnswers = new Queue<bool>();
        public static Queue<string> panelAnswers = new Queue<string>();
        public static List<string> dialogs = new List<string>();
        public static bool DisplayDialog(string title, string message, string ok) { return DisplayDialog(title, message, ok, ""); }
        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            dialogs.Add(title + ": " + message);
            GUIScreen.lines.Add("Dialog [" + title + "] " + message.Replace("\n", " ") + " [" + ok + "]" + (cancel != "" ? " [" + cancel + "]" : ""));
            return dialogAnswers.Count > 0 ? dialogAnswers.Dequeue() : true;
        }
        static string Panel(string kind, string title)
        {
            string a = panelAnswers.Count > 0 ? panelAnswers.Dequeue() : "";
            GUIScreen.lines.Add(kind + " [" + title + "] -> \"" + a + "\"");
            return a;
        }
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message, string path) { return Panel("SaveFilePanel", title); }
        public static string OpenFolderPanel(string title, string folder, string defaultName) { return Panel("OpenFolderPanel", title); }
        public static void DisplayProgressBar(string title, string info, float progress) { }
        public static void ClearProgressBar() { }
        public static void SetDirty(Object o) { }
        public static Object InstanceIDToObject(int id) { return SceneRegistry.gameObjects.FirstOrDefault(g => g.GetInstanceID() == id); }
    }

    public static class EditorPrefs
    {
        public static Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string k) { return values.ContainsKey(k); }
        public static string GetString(string k) { object v; return values.TryGetValue(k, out v) ? (string)v : ""; }
        public static void SetString(string k, string v) { values[k] = v; }
        public static void DeleteKey(string k) { values.Remove(k); }
    }

    public static class EditorApplication
    {
        public delegate void HierarchyWindowItemCallback(int instanceID, Rect selectionRect);
        public delegate void ProjectWindowItemCallback(string guid, Rect selectionRect);
        public static HierarchyWindowItemCallback hierarchyWindowItemOnGUI;
        public static ProjectWindowItemCallback projectWindowItemOnGUI;
        public static double timeSinceStartup;
        public static string currentScene = "";
        public static bool isPlaying { get { return Application.isPlaying; } }
        public static bool SaveCurrentSceneIfUserWantsTo() { return true; }

        /// <summary>Empties the scene and adds the default main camera.</summary>
        public static void NewScene()
        {
            SceneRegistry.ClearScene();
            currentScene = "";
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
        }
        /// <summary>Writes the scene file: one line per object in the hierarchy.</summary>
        public static bool SaveScene(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var lines = new List<string>();
            foreach (GameObject root in SceneRegistry.Roots) Describe(root.transform, "", lines);
            File.WriteAllLines(path, lines);
            currentScene = path;
            return true;
        }
        static void Describe(Transform t, string indent, List<string> lines)
        {
            lines.Add(indent + t.name + " " + t.position + " [" + string.Join(", ", t.gameObject.components.Skip(1).Select(c => c.GetType().Name)) + "]");
            foreach (Transform c in t) Describe(c, indent + "  ", lines);
        }
    }

    public class SceneView : EditorWindow
    {
        public delegate void OnSceneFunc(SceneView sceneView);
        public static OnSceneFunc onSceneGUIDelegate;
        public static SceneView lastActiveSceneView;
        public Vector3 pivot;
        public Quaternion rotation = Quaternion.Euler(30, 45, 0);
        public float size = 10;
        public bool orthographic;
        Camera _camera;
        /// <summary>The scene view's own camera, looking at pivot from size * 2 away.</summary>
        public Camera camera
        {
            get
            {
                if (_camera == null)
                {
                    bool prev = SceneRegistry.creatingAsset;
                    SceneRegistry.creatingAsset = true;
                    _camera = new GameObject("SceneCamera").AddComponent<Camera>();
                    SceneRegistry.creatingAsset = prev;
                }
                _camera.transform.rotation = rotation;
                _camera.transform.position = pivot - rotation * Vector3.forward * size * 2;
                return _camera;
            }
        }
    }

    public static class Handles
    {
        public static Color color = Color.white;
        static void Add(string s) { Gizmos.drawn.Add("handle " + s + " " + color); }
        public static void ArrowCap(int id, Vector3 p, Quaternion r, float size) { Add("arrow " + p + " " + r.eulerAngles); }
        public static void RectangleCap(int id, Vector3 p, Quaternion r, float size) { Add("rectangle " + p + " size " + size); }
        public static void DrawLine(Vector3 a, Vector3 b) { Add("line " + a + " -> " + b); }
    }
    public static class HandleUtility
    {
        public static Ray GUIPointToWorldRay(Vector2 p)
        {
            Camera cam = Camera.current ?? SceneView.lastActiveSceneView.camera;
            return cam.ScreenPointToRay(new Vector3(p.x, Screen.height - p.y, 0));
        }
    }

    public enum DragAndDropVisualMode { None = 0, Copy = 1, Link = 2, Move = 16, Generic = 4, Rejected = 32 }
    public static class DragAndDrop
    {
        public static string[] paths;
        public static Object[] objectReferences = new Object[0];
        public static DragAndDropVisualMode visualMode;
        public static string dragging;
        public static bool accepted;
        public static void PrepareStartDrag() { paths = new string[0]; objectReferences = new Object[0]; accepted = false; }
        public static void StartDrag(string title) { dragging = title; }
        public static void AcceptDrag() { accepted = true; dragging = null; }
    }

    public static class Undo
    {
        public static void RegisterCompleteObjectUndo(Object o, string name) { }
        public static void RegisterCompleteObjectUndo(Object[] o, string name) { }
        public static void RecordObject(Object o, string name) { }
        public static void RegisterCreatedObjectUndo(Object o, string name) { }
    }

    public static class ArrayUtility
    {
        public static bool Contains<T>(T[] array, T item) { return Array.IndexOf(array, item) >= 0; }
        public static void Add<T>(ref T[] array, T item) { Array.Resize(ref array, array.Length + 1); array[array.Length - 1] = item; }
    }

    public class AssetImporter : Object
    {
        public string assetPath = "";
    }
    public enum ModelImporterMaterialName { BasedOnTextureName = 0, BasedOnMaterialName = 1, BasedOnModelNameAndMaterialName = 2 }
    public enum ModelImporterMaterialSearch { Local = 0, RecursiveUp = 1, Everywhere = 2 }
    public enum ModelImporterTangentSpaceMode { Import = 0, Calculate = 1, None = 2 }
    public enum ModelImporterAnimationType { None = 0, Legacy = 1, Generic = 2, Human = 3 }
    public class ModelImporter : AssetImporter
    {
        public float globalScale = 0.01f;
        public ModelImporterMaterialName materialName = ModelImporterMaterialName.BasedOnTextureName;
        public ModelImporterMaterialSearch materialSearch = ModelImporterMaterialSearch.RecursiveUp;
        public bool importMaterials = true, importAnimation = true;
        public ModelImporterTangentSpaceMode normalImportMode = ModelImporterTangentSpaceMode.Import, tangentImportMode = ModelImporterTangentSpaceMode.Calculate;
        public ModelImporterAnimationType animationType = ModelImporterAnimationType.Generic;
    }
    public class AssetPostprocessor
    {
        public AssetImporter assetImporter;
        public string assetPath { get { return assetImporter == null ? "" : assetImporter.assetPath; } }
    }
}
