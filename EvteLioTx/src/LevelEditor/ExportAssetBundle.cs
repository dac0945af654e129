/*
 * Opens a fixed-size window that exports the folders selected in the Project view as one asset
 * bundle into a mod folder of the game. Each selection change rebuilds the folder list and keeps
 * only the outermost folders. Export gathers prefabs from each folder recursively, optionally only
 * AssetViews, then calls AssetsTool.ExportAssetBundle with "Mods/<mod folder>". The name, mod
 * folder and filter are static, so they carry over between openings of the window.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using EvteLio.Tx.View;

using UnityEditor;

namespace EvteLio.Tx.LevelEditor
{
    public class ExportAssetBundle : EditorWindow
    {
        static Vector2 windowSize = new Vector2(300, 300);
        static string assetBundleName = "AdditionalAssets";
        static bool exportOnlyAssetViews = false;
        static string modFolder = "MyMod";

        Vector2 scrollPosition = Vector2.zero;
        List<string> paths = new List<string>();
        /// <summary>
        /// A strip 30 pixels high, inset 5 pixels from the sides and 35 from the bottom of the
        /// window, holding the Cancel and Export buttons.
        /// </summary>
        static Rect bottomPanelRect = new Rect(5, windowSize.y - 35, windowSize.x - 10, 30);

        static ExportAssetBundle window;
        [MenuItem("TXEditor/Assets/Export AssetBundle...")]
        public static void Init()
        {
            // Get existing open window or if none, make a new one:
            window = (ExportAssetBundle)EditorWindow.GetWindow(typeof(ExportAssetBundle), true, "Export AssetBundle");
            window.maxSize = windowSize;
            window.minSize = windowSize;
            bottomPanelRect = new Rect(5, windowSize.y - 35, windowSize.x - 10, 30);
            // Reads the current selection at once, because OnSelectionChange fires only on later
            // changes.
            window.SelectionChanged();
        }

        void OnGUI()
        {
            assetBundleName = EditorGUILayout.TextField("AssetBundle name", assetBundleName);
            modFolder = EditorGUILayout.TextField("Mod folder", modFolder);
            exportOnlyAssetViews = EditorGUILayout.Toggle("Export only AssetViews", exportOnlyAssetViews);
            EditorGUILayout.LabelField("Included folders:");
            scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition, "box");

            foreach (string p in paths) EditorGUILayout.LabelField(p);

            EditorGUILayout.EndScrollView();

            // Reserves the strip's height plus 10 pixels in the layout, because the strip itself
            // is placed by a fixed rectangle.
            GUILayout.Space(bottomPanelRect.height + 10);

            GUILayout.BeginArea(bottomPanelRect);
            // Common buttons on bottom
            GUILayout.Box("", GUILayout.ExpandWidth(true), GUILayout.Height(1));
            EditorGUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Cancel", GUILayout.Width(70)))
            {
                Close();
            }
            EditorGUILayout.Space();

            if (GUILayout.Button("Export", GUILayout.Width(70)))
            {
                List<UnityEngine.Object> objs = new List<UnityEngine.Object>();
                for (int i = 0; i < paths.Count; i++)
                {
                    AssetsTool.GetAllPrefabsInFolder(paths[i], objs, exportOnlyAssetViews);
                }
                // All selected folders feed a single list, so their prefabs end up in one bundle.
                AssetsTool.ExportAssetBundle(assetBundleName, "Mods/" + modFolder, objs);
            }
            EditorGUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        void OnSelectionChange()
        {
            SelectionChanged();
        }

        /// <summary>
        /// Keeps only project folders: objects without an asset path, such as scene objects, are
        /// skipped, and so are paths with an extension, which includes a folder whose name contains
        /// a dot.
        /// </summary>
        void SelectionChanged()
        {
            paths = new List<string>(Selection.objects.Length);
            foreach (var asset in Selection.objects)
            {
                var assetPath = AssetDatabase.GetAssetPath(asset);
                if (assetPath == "")
                    continue;
                var isFile = Path.GetExtension(assetPath) != "";
                if (isFile)
                    continue;
                GetPath(assetPath, paths);
            }
        }

        /// <summary>
        /// Keeps nested roots out of the list: a path equal to or under an existing entry is
        /// ignored, and an entry under the new path is replaced by it, e.g. adding "Assets/Props"
        /// replaces "Assets/Props/Crates". Returns true only when the path is appended.
        /// </summary>
        bool GetPath(string path, List<string> paths)
        {
            for (int l = 0; l < paths.Count; l++)
            {
                if (path == paths[l])
                    return false;
                if (path.StartsWith(paths[l]))
                    return false;
                if (paths[l].StartsWith(path))
                {
                    paths[l] = path;
                    return false;
                }
            }
            paths.Add(path);
            return true;
        }
    }
}
