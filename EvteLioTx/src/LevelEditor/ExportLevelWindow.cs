/*
 * Exports the open scene as a level: the window edits the level name and mod folder on LevelSetup,
 * shows the output path under the game's StreamingAssets, and on Export writes files at that path.
 * ExportLevel gathers level and fog settings, each active asset view whose Serialize returns data,
 * and terrain data into one nested dictionary, writes it as indented JSON, then saves the
 * terrain's splatmaps and heightmap as PNG files and closes the window. GetTerrainSettings
 * supplies the terrain part of that JSON.
 */
namespace EvteLio.Tx.LevelEditor
{
    using Helpers;
    using UnityEngine;
    using UnityEditor;
    using Newtonsoft.Json;
    using System.IO;
    using System.Collections.Generic;
    using View;

    public class ExportLevelWindow : EditorWindow
    {
        private static Vector2 windowSize = new Vector2(300, 200);
        /// <summary>
        /// A 30-pixel strip 35 pixels above the window's bottom edge with 5-pixel side margins,
        /// holding the separator and buttons; Init recomputes it from windowSize.
        /// </summary>
        private static Rect bottomPanelRect = new Rect(5, windowSize.y - 35, windowSize.x - 10, 30);
        private static float progress = 0;

        private static ExportLevelWindow window;

        public static void Init()
        {
            // Refuses to open without a LevelSetup in the scene, because OnGUI and the export both
            // read LevelSetup.instance.
            if (LevelSetup.instance == null)
            {
                EditorUtility.DisplayDialog("Level not set up properly", "There is no LevelSetup script in the scene. Cannot export!", "OK");
                return;
            }

            window = (ExportLevelWindow)EditorWindow.GetWindow(typeof(ExportLevelWindow), true, "Export Scene as Level", true);
            window.maxSize = windowSize;
            window.minSize = windowSize;
            bottomPanelRect = new Rect(5, windowSize.y - 35, windowSize.x - 10, 30);
        }

        /// <summary>
        /// The path has no extension; for a level named Bridge this writes Bridge.json,
        /// Bridge_splat_0.png and up, and Bridge_height.png in the same folder.
        /// </summary>
        void ExportLevel(string path)
        {
            Dictionary<string, object> root = new Dictionary<string, object>();

            Dictionary<string, object> settings = new Dictionary<string, object>();
            root.Add("settings", settings);

            settings.Add("playingAreaWidth", LevelSetup.instance.playingAreaWidth);
            settings.Add("playingAreaDepth", LevelSetup.instance.playingAreaDepth);
            settings.Add("levelName", LevelSetup.instance.levelName);
            settings.Add("campaignName", LevelSetup.instance.campaignName);
            settings.Add("fogEnabled", RenderSettings.fog);
            settings.Add("fogColor", SerializationHelper.ColorToArray(RenderSettings.fogColor));
            // fogMode is an enum, which Json.NET writes as its number since no string converter is
            // set.
            settings.Add("fogMode", RenderSettings.fogMode);
            settings.Add("fogDensity", RenderSettings.fogDensity);
            settings.Add("fogLinearStart", RenderSettings.fogStartDistance);
            settings.Add("fogLinearEnd", RenderSettings.fogEndDistance);
            settings.Add("cameraDirectionNE", LevelSetup.instance.cameraDirectionNE);
            settings.Add("cameraDirectionSE", LevelSetup.instance.cameraDirectionSE);
            settings.Add("cameraDirectionSW", LevelSetup.instance.cameraDirectionSW);
            settings.Add("cameraDirectionNW", LevelSetup.instance.cameraDirectionNW);
            // Ambient colours are written only when exactly four are set, read in order as dawn,
            // day, dusk and night; otherwise the key is left out.
            if (LevelSetup.instance.ambientLights != null && LevelSetup.instance.ambientLights.Length == 4)
            {
                var al = LevelSetup.instance.ambientLights;
                Dictionary<string, float[]> ambientLights = new Dictionary<string, float[]>();
                ambientLights.Add("dawn", SerializationHelper.ColorToArray(al[0]));
                ambientLights.Add("day", SerializationHelper.ColorToArray(al[1]));
                ambientLights.Add("dusk", SerializationHelper.ColorToArray(al[2]));
                ambientLights.Add("night", SerializationHelper.ColorToArray(al[3]));
                settings.Add("ambientLights", ambientLights);
            }

            List<Dictionary<string, object>> assets = new List<Dictionary<string, object>>();
            root.Add("assets", assets);

            AssetView[] assetViews = FindObjectsOfType(typeof(AssetView)) as AssetView[];
            // Inactive objects and views whose Serialize returns null are left out of the asset
            // list.
            foreach (AssetView view in assetViews)
            {
                if (!view.gameObject.activeInHierarchy)
                    continue;
                var asset = view.Serialize();
                if (asset == null)
                    continue;
                assets.Add(asset);
            }

            root.Add("terrain", GetTerrainSettings(LevelSetup.instance.terrain.terrainData));

            // Opens path.json for writing, replacing any file already there.
            StreamWriter writer = new StreamWriter(path + ".json");
            JsonSerializerSettings jSettings = new JsonSerializerSettings();
            jSettings.Formatting = Formatting.Indented;
            var json = JsonConvert.SerializeObject(root, jSettings);

            writer.Write(json);
            writer.Close();

            root = null;

            Texture2D[] tex = SerializationHelper.TerrainSplatmapsToTextures(LevelSetup.instance.terrain.terrainData);
            for (int i = 0; i < tex.Length; i++)
            {
                // Splatmap files are numbered from 0 in the order the helper returns them, and
                // each texture is destroyed right after encoding, as this method treats it as its
                // own.
                File.WriteAllBytes(path + "_splat_" + i + ".png", tex[i].EncodeToPNG());
                DestroyImmediate(tex[i]);
            }
            Texture2D texHeight = SerializationHelper.TerrainHeightmapToTexture(LevelSetup.instance.terrain.terrainData);
            File.WriteAllBytes(path + "_height.png", texHeight.EncodeToPNG());
            DestroyImmediate(texHeight);
            // Closing the window ends the export; the progress bar is cleared in case one was
            // shown.
            Close();
            EditorUtility.ClearProgressBar();
        }

        static Dictionary<string, object> GetTerrainSettings(TerrainData terrainData)
        {
            Dictionary<string, object> terrainSettings = new Dictionary<string, object>();
            terrainSettings.Add("size", SerializationHelper.Vector3ToArray(terrainData.size));
            var tProto = new List<Dictionary<string, object>>();
            foreach (var sProto in terrainData.splatPrototypes)
            {
                var proto = new Dictionary<string, object>();
                // Texture paths are stored relative to the Assets folder by cutting off the
                // leading "Assets/". A texture that is missing or not an asset has no path and is
                // written as "".
                string texturePath = AssetDatabase.GetAssetPath(sProto.texture);
                proto.Add("texture", texturePath.StartsWith("Assets/") ? texturePath.Substring("Assets/".Length) : texturePath);
                // A normal map is written only when one is set, and its path also has the leading
                // Assets/ cut off.
                if (sProto.normalMap != null)
                    proto.Add("normal", AssetDatabase.GetAssetPath(sProto.normalMap).Substring("Assets/".Length));
                tProto.Add(proto);
                // The prototype is already in the list, so keys added after that still reach the
                // JSON.
                proto.Add("offset", SerializationHelper.Vector2ToArray(sProto.tileOffset));
                proto.Add("size", SerializationHelper.Vector2ToArray(sProto.tileSize));
            }
            terrainSettings.Add("splatProtos", tProto);

            return terrainSettings;
        }

        void OnGUI()
        {
            if (progress > 0)
            {
                EditorUtility.DisplayProgressBar("Exporting scene as level", "Please wait", progress);
            }

            // Both fields write straight into LevelSetup.instance on every GUI pass, so edits stay
            // on the scene object even if the export is cancelled.
            LevelSetup.instance.levelName = EditorGUILayout.TextField("Level name", LevelSetup.instance.levelName);
            LevelSetup.instance.modName = EditorGUILayout.TextField("Mod folder", LevelSetup.instance.modName);
            string path = Preferences.PathToGame + "/StreamingAssets/";
            // The mod named Original goes directly under StreamingAssets; any other goes under
            // Mods, so MyMod gives <game>/StreamingAssets/Mods/MyMod/Levels/.
            if (LevelSetup.instance.modName == "Original")
            {
                path = path + LevelSetup.instance.modName + "/Levels/";
            }
            else
            {
                path = path + "Mods/" + LevelSetup.instance.modName + "/Levels/";
            }

            GUILayout.Label("Output path: " + path + LevelSetup.instance.levelName + ".*", "Box");

            GUILayout.BeginArea(bottomPanelRect);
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
                // An empty game path stops the export with a dialog before any folder is created.
                if (string.IsNullOrEmpty(Preferences.PathToGame))
                {
                    EditorUtility.DisplayDialog("Export scene", "Error exporting scene!\nPath to game not found: " + path, "OK");
                    return;
                }
                // The Levels folder and any missing parents are created, since ExportLevel writes
                // into it without checking.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // The level name completes the base path that ExportLevel extends with its file
                // endings.
                path = path + LevelSetup.instance.levelName;

                ExportLevel(path);
            }
            EditorGUILayout.EndHorizontal();
            GUILayout.EndArea();
        }
    }
}
