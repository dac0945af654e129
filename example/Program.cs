using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityStandIn;

namespace Example
{
    /// <summary>
    /// Sets up the project and game folders, opens the demo level, then carries out the host
    /// commands given on the command line (see README), printing each screen and the log. With no
    /// commands it plays the level for a few seconds and prints what moved.
    /// </summary>
    public static class Program
    {
        static readonly Dictionary<string, int> arity = new Dictionary<string, int> {
            { "menu", 1 }, { "windows", 0 }, { "inspector", 0 }, { "sceneview", 0 }, { "rows", 0 }, { "prefs", 1 },
            { "select", 1 }, { "press", 1 }, { "type", 2 }, { "event", 5 }, { "answer", 1 }, { "panel", 1 },
            { "play", 1 }, { "key", 1 }, { "axis", 2 }, { "ticks", 1 }, { "import", 1 }, { "stop", 0 }, { "newscene", 0 },
            { "place", 1 }, { "add", 1 } };

        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Demo.SetUp(Path.Combine(Directory.GetCurrentDirectory(), "work"));
            Demo.OpenLevel();
            Console.WriteLine("Project: " + Directory.GetCurrentDirectory());
            Console.WriteLine("Game data: " + Application.streamingAssetsPath);
            if (args.Length == 0)
            {
                PlayDemo();
                return 0;
            }
            for (int i = 0; i < args.Length;)
            {
                string verb = args[i];
                int n;
                if (!arity.TryGetValue(verb, out n))
                {
                    Console.Error.WriteLine("Unknown command: " + verb);
                    return 2;
                }
                string[] a = args.Skip(i + 1).Take(n).ToArray();
                if (a.Length < n) { Console.Error.WriteLine("Missing arguments for " + verb); return 2; }
                i += n + 1;
                Console.WriteLine("> " + verb + " " + string.Join(" ", a.Select(x => "\"" + x + "\"")));
                Host.ClearScreen();
                Run(verb, a);
                Print();
            }
            return 0;
        }

        static void Print()
        {
            foreach (string line in GUIScreen.lines) Console.WriteLine(line);
            foreach (string m in UnityEngine.Debug.messages) Console.WriteLine("[log] " + m);
        }

        static void Run(string verb, string[] a)
        {
            switch (verb)
            {
                case "menu": Host.ExecuteMenuItem(a[0]); break;
                case "windows": Host.DrawWindows(); break;
                case "inspector": Host.DrawInspector(); break;
                case "sceneview": Host.DrawSceneView(); break;
                case "rows": Host.DrawRows(); break;
                case "prefs": Host.DrawPreferences(a[0]); break;
                case "select":
                    UnityEngine.Object o = GameObject.Find(a[0]) ?? AssetDatabase.LoadMainAssetAtPath(a[0]);
                    if (o == null) Console.WriteLine("Nothing named " + a[0]);
                    Host.Select(o);
                    break;
                case "press": Host.Press(a[0]); break;
                case "type": Host.Input(a[0], a[1]); break;
                case "event":
                    EventModifiers mods = EventModifiers.None;
                    if (a[4].Contains("ctrl")) mods |= EventModifiers.Control;
                    if (a[4].Contains("shift")) mods |= EventModifiers.Shift;
                    Host.SetEvent((UnityEngine.EventType)Enum.Parse(typeof(UnityEngine.EventType), a[0]), new Vector2(F(a[1]), F(a[2])), int.Parse(a[3]), mods);
                    break;
                case "answer": EditorUtility.dialogAnswers.Enqueue(a[0] == "yes"); break;
                case "panel": EditorUtility.panelAnswers.Enqueue(a[0]); break;
                case "play": Host.Play(int.Parse(a[0])); Report(); break;
                case "stop": Host.Stop(); break;
                case "newscene": EditorApplication.NewScene(); break;
                case "place":
                    UnityEngine.Object placed = PrefabUtility.InstantiatePrefab(AssetDatabase.LoadMainAssetAtPath(a[0]));
                    if (placed == null) Console.WriteLine("No prefab at " + a[0]);
                    Host.Select(placed);
                    break;
                case "add":
                    Type type = SceneRegistry.FindType(a[0]);
                    if (type == null || Selection.activeGameObject == null) Console.WriteLine("Cannot add " + a[0] + " to the selection");
                    else Selection.activeGameObject.AddComponent(type);
                    break;
                case "key": UnityEngine.Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), a[0])); break;
                case "axis": UnityEngine.Input.axes[a[0]] = F(a[1]); break;
                case "ticks": Host.EditorTicks(int.Parse(a[0]), 0.1f); break;
                case "import":
                    GameObject model = Host.NewAsset(Path.GetFileNameWithoutExtension(a[0]));
                    GameObject mesh = Host.NewAsset("mesh");
                    mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                    mesh.AddComponent<MeshRenderer>();
                    mesh.transform.parent = model.transform;
                    Directory.CreateDirectory(Path.GetDirectoryName(a[0]));
                    File.WriteAllText(a[0], "model");
                    ModelImporter imp = Host.ImportModel(a[0], model);
                    Console.WriteLine("Imported " + a[0] + ": globalScale " + imp.globalScale + ", importMaterials " + imp.importMaterials + ", animationType " + imp.animationType + ", normals " + imp.normalImportMode);
                    break;
            }
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static void Report()
        {
            GameObject critter = GameObject.Find("Deer/Critter");
            GameObject rig = GameObject.Find("CameraRig/CameraContainer");
            if (critter != null)
                Console.WriteLine(string.Format("t={0:F1}s critter {1} state {2}, camera rig {3} yaw {4:F0}", Time.time, critter.transform.position,
                    critter.GetComponent<Animator>().GetInteger("State"), rig == null ? "-" : rig.transform.position.ToString(), rig == null ? 0 : rig.transform.eulerAngles.y));
        }

        static void PlayDemo()
        {
            Console.WriteLine("Playing the demo level for 6 seconds (the camera pans right for the first second).");
            UnityEngine.Input.axes["Horizontal"] = 1;
            for (int s = 0; s < 12; s++)
            {
                if (s == 2) UnityEngine.Input.axes["Horizontal"] = 0;
                Host.Play(25);
                Report();
            }
            foreach (string m in UnityEngine.Debug.messages) Console.WriteLine("[log] " + m);
        }
    }
}
