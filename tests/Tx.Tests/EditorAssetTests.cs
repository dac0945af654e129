/*
 * Drives the TXEditor asset menus through Host and checks what they leave on disk, in the asset
 * database and in the scene. The helpers build prefab assets from short-lived scene objects,
 * optionally with an AssetView carrying a prefabID and a closed flag, and build model hierarchies
 * whose children carry meshes for model import. Each test selects objects, runs a menu item, feeds
 * named inputs and button presses, and redraws windows. It then reads back files, JSON, textures,
 * Debug.messages or EditorUtility.dialogs. Most tests continue with a later pass that changes one
 * condition, such as a duplicate ID, a deleted game folder or a cleared scene, to reach the menu's
 * error path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteLio.Tx.LevelEditor;
using EvteLio.Tx.View;
using Newtonsoft.Json.Linq;
using UnityEditor;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Tx.Tests
{
    public class EditorAssetTests : TestBase
    {
        /// <summary>A prefab asset at path made from a fresh scene object.</summary>
        static GameObject Prefab(string path, System.Action<GameObject> setup)
        {
            // The scene object is named after the file name without its extension, so
            // "Assets/Art/A/open.prefab" yields an object named "open", which is the name the
            // export error message reports later.
            GameObject g = new GameObject(Path.GetFileNameWithoutExtension(path));
            setup(g);
            // The prefab is created empty and then filled from the scene object. Destroying the
            // scene object afterwards leaves only the asset, so later scene searches and
            // SceneRegistry.Roots do not see it.
            Object prefab = PrefabUtility.CreateEmptyPrefab(path);
            PrefabUtility.ReplacePrefab(g, prefab);
            Object.DestroyImmediate(g);
            return (GameObject)prefab;
        }
        /// <summary>
        /// Builds a setup action for Prefab. The closed argument becomes assetInitialized, and
        /// export only takes AssetViews whose flag is true; an open one is reported and skipped.
        /// </summary>
        static System.Action<GameObject> View(string id, bool closed)
        {
            return g => { AssetView v = g.AddComponent<AssetView>(); v.prefabID = id; v.assetInitialized = closed; };
        }
        static void Touch(string path) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, "x"); }
        /// <summary>
        /// Root under which the exports write, as "Mods/&lt;mod&gt;/Assets/" for bundles and
        /// "Original/Levels/" for levels.
        /// </summary>
        static string Game { get { return Application.streamingAssetsPath; } }

        [Fact]
        public void ExportAssetBundleWritesBundleAndIdsOfTopLevelFolders()
        {
            // Two closed views at different folder depths, one open view, and one prefab without
            // an AssetView cover each way an asset can enter, or stay out of, the bundle.
            Prefab("Assets/Art/A/rock.prefab", View("Art/rock", true));
            Prefab("Assets/Art/A/Sub/tree.prefab", View("Art/tree", true));
            Prefab("Assets/Art/A/Sub/open.prefab", View("Art/open", false));
            Prefab("Assets/Art/A/plain.prefab", g => g.AddComponent<BoxCollider>());
            // The selection holds folder A, its subfolder Sub and a prefab inside A. The window is
            // expected to list only the top-level folder, and rock must appear once in the JSON
            // although it is reachable twice.
            Host.Select(AssetDatabase.LoadMainAssetAtPath("Assets/Art/A/Sub"), AssetDatabase.LoadMainAssetAtPath("Assets/Art/A"), AssetDatabase.LoadMainAssetAtPath("Assets/Art/A/rock.prefab"));
            Assert.True(Host.ExecuteMenuItem("TXEditor/Assets/Export AssetBundle..."));
            Host.Input("AssetBundle name", "Props");
            Host.Input("Mod folder", "Extra");
            Host.DrawWindows();
            // The trailing space keeps this match from being satisfied by the "Assets/Art/A/Sub "
            // line, whose text also begins with "Assets/Art/A".
            Assert.Contains("Label Assets/Art/A ", Host.Screen);
            Assert.DoesNotContain("Label Assets/Art/A/Sub ", Host.Screen);
            Host.Press("Export");
            Host.DrawWindows();
            string dir = Game + "/Mods/Extra/Assets/";
            Assert.True(File.Exists(dir + "Props.unity3d"));
            // Each JSON entry is an array whose first element is the asset's id. Sorting makes the
            // comparison independent of export order.
            var ids = JArray.Parse(File.ReadAllText(dir + "Props.json")).Select(a => (string)a[0]).OrderBy(s => s).ToArray();
            // plain has no AssetView, so its id is its path without the leading "Assets/". rock
            // and tree use their prefabIDs, and open is left out.
            Assert.Equal(new[] { "Art/A/plain.prefab", "Art/rock", "Art/tree" }, ids);
            Assert.Contains("Error: Asset open is not closed! It will not be included in the AssetBundle!", Debug.messages);
            AssetBundle bundle = AssetBundle.CreateFromFile(dir + "Props.unity3d");
            // The bundle entry is loaded by its prefabID, which shows the id doubles as the
            // asset's name inside the bundle.
            Assert.Equal("Art/tree", ((GameObject)bundle.Load("Art/tree", typeof(GameObject))).GetComponent<AssetView>().prefabID);

            // rock2 repeats the id "Art/rock". Props.json is deleted first, so its absence after
            // the second export shows the run stopped before writing the id list.
            Prefab("Assets/Art/A/rock2.prefab", View("Art/rock", true));
            File.Delete(dir + "Props.json");
            Host.Press("Export");
            Host.DrawWindows();
            Assert.False(File.Exists(dir + "Props.json"));
            Assert.Contains("Log: Errors occured during exporting AssetBundle. Fix errors and try again!", Debug.messages);

            // Removing the streaming assets folder leaves no game path, and the export answers
            // with a dialog instead of a log line.
            Directory.Delete(Game, true);
            Host.Press("Export");
            Host.DrawWindows();
            Assert.Contains("Export asset bundle: Error exporting asset bundle!\nPath to game not found.", EditorUtility.dialogs);
        }

        [Fact]
        public void CleanSceneAssetsSortsFilesAndChecksIds()
        {
            string g = "Assets/Source Assets/Grp/";
            // These are loose files at the group root, a material in a "Materials" folder without
            // the underscore, an @-named model in _Models, and old.png present both at the root
            // and in _Textures.
            foreach (string f in new[] { "stone.png", "Materials/rock.mat", "tree.fbx", "_Models/tree@walk.fbx", "old.png", "_Textures/old.png" }) Touch(g + f);
            // This file sits directly under Source Assets rather than in a group folder, which the
            // clean reports as an error instead of moving it.
            Touch("Assets/Source Assets/loose.png");
            Prefab(g + "_Textures/hut.prefab", View("", false));
            // barn is given hut's current path as its prefabID and a _Logic child, so the clean's
            // id check and child removal both have something to act on.
            Prefab(g + "barn.prefab", go => { go.AddComponent<AssetView>().prefabID = "Assets/Source Assets/Grp/_Textures/hut.prefab"; new GameObject("_Logic").transform.parent = go.transform; });

            Assert.True(Host.ExecuteMenuItem("TXEditor/Assets/Clean Scene Assets files"));
            // Files are sorted by type into underscore folders; a model name containing @ goes to
            // _Animations; prefabs end at the group root.
            foreach (string f in new[] { "_Textures/stone.png", "_Materials/rock.mat", "_Models/tree.fbx", "_Animations/tree@walk.fbx", "_Textures/old.png", "hut.prefab", "barn.prefab" })
                Assert.True(File.Exists(g + f), f);
            foreach (string f in new[] { "stone.png", "old.png", "tree.fbx", "_Models/tree@walk.fbx", "_Textures/hut.prefab" })
                Assert.False(File.Exists(g + f), f);
            Assert.False(Directory.Exists(g + "Materials"));
            // The root old.png is deleted rather than moved because _Textures already holds a file
            // of that name.
            Assert.Contains("Warning: Deleted file (target already exist): Assets/Source Assets/Grp/old.png", Debug.messages);
            Assert.Contains("Error: There can not be Source Asset files outside a group folder: Source Assets/loose.png", Debug.messages);

            GameObject hut = (GameObject)AssetDatabase.LoadMainAssetAtPath(g + "hut.prefab");
            GameObject barn = (GameObject)AssetDatabase.LoadMainAssetAtPath(g + "barn.prefab");
            // hut's empty id is replaced with this path, the same string barn already carries, so
            // the clean reports a duplicate id.
            Assert.Equal("Assets/Source Assets/Grp/_Textures/hut.prefab", hut.GetComponent<AssetView>().prefabID);
            Assert.Contains(Debug.messages, m => m.StartsWith("Error: Asset prefabId already exists: ") && m.EndsWith("id: Assets/Source Assets/Grp/_Textures/hut.prefab"));
            Assert.Null(barn.transform.Find("_Logic"));
        }

        /// <summary>
        /// Each named part gets an empty mesh and a renderer under a shared root, which stands as
        /// the imported model of a .fbx file.
        /// </summary>
        static GameObject Model(string name, params string[] parts)
        {
            GameObject model = Host.NewAsset(name);
            foreach (string p in parts)
            {
                GameObject c = Host.NewAsset(p);
                c.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                c.AddComponent<MeshRenderer>();
                c.transform.parent = model.transform;
            }
            return model;
        }

        [Fact]
        public void CreatePrefabFromModelAddsViewGeometryAndTriggerColliders()
        {
            string path = "Assets/Source Assets/Grp/_Models/barrel.fbx";
            Touch(path);
            // Part names end in collider suffixes with mixed letter case; "body" has none and
            // stays a plain renderer.
            Host.ImportModel(path, Model("barrel", "body", "barrel_boxcollider", "lid_SphereCollider", "hull_meshcollider"));
            Host.Select(AssetDatabase.LoadMainAssetAtPath(path));
            Host.ExecuteMenuItem("TXEditor/Assets/Create prefab from selected FBXs");
            // A level scene is open at the start of the test, so the first run only shows this
            // dialog and writes no prefab.
            Assert.Contains("Level scene open: This function is not available if a level scene is open. Please open an empty scene and try again!", EditorUtility.dialogs);
            Assert.False(File.Exists("Assets/Source Assets/Grp/barrel.prefab"));

            SceneRegistry.ClearScene();
            Host.Select(AssetDatabase.LoadMainAssetAtPath(path));
            Host.ExecuteMenuItem("TXEditor/Assets/Create prefab from selected FBXs");
            GameObject prefab = (GameObject)AssetDatabase.LoadMainAssetAtPath("Assets/Source Assets/Grp/barrel.prefab");
            AssetView view = prefab.GetComponent<AssetView>();
            // The id is the group folder plus the model name, with the _Models folder left out.
            Assert.Equal("Grp/barrel", view.prefabID);
            Transform geometry = prefab.transform.Find("_Geometry");
            Assert.Same(geometry.gameObject, view.geometry);
            Assert.Contains("Asset View Created", AssetDatabase.GetLabels(AssetDatabase.LoadMainAssetAtPath(path)));
            // Each suffix turns into a collider of the matching type set as a trigger, whatever
            // its case. The mesh-collider part loses its renderer and the plain part keeps it.
            Assert.True(geometry.Find("barrel_boxcollider").GetComponent<BoxCollider>().isTrigger);
            Assert.True(geometry.Find("lid_SphereCollider").GetComponent<SphereCollider>().isTrigger);
            Assert.True(geometry.Find("hull_meshcollider").GetComponent<MeshCollider>().isTrigger);
            Assert.Null(geometry.Find("hull_meshcollider").GetComponent<MeshRenderer>());
            Assert.NotNull(geometry.Find("body").GetComponent<MeshRenderer>());
            // The build leaves no scene object behind in the cleared scene.
            Assert.Empty(SceneRegistry.Roots);

            // width is changed on the prefab and a "yes" is queued for the overwrite dialog. The
            // rebuild must keep this setup value and still hold exactly one _Geometry child.
            view.width = 3;
            EditorUtility.dialogAnswers.Enqueue(true);
            Host.Select(AssetDatabase.LoadMainAssetAtPath(path));
            Host.ExecuteMenuItem("TXEditor/Assets/Create prefab from selected FBXs");
            Assert.Contains("Prefab already exist: The prefab \"Assets/Source Assets/Grp/barrel\" already exists.\nOverwriting will keep the setup data, but geometry will be swapped out with new fbx.", EditorUtility.dialogs);
            Assert.Equal(3, prefab.GetComponent<AssetView>().width);
            Assert.Single(prefab.GetComponentsInChildren<Transform>().Where(t => t.name == "_Geometry"));
        }

        [Fact]
        public void CreateChildSitsAtTheParentsOriginWithItsLayer()
        {
            GameObject deer = GameObject.Find("Deer");
            deer.layer = 5;
            Host.Select(deer);
            // The new child must take the selected parent's position and its layer (5 here), and
            // it becomes the selection.
            Host.ExecuteMenuItem("GameObject/Create Child");
            GameObject child = Selection.activeGameObject;
            Assert.Same(deer.transform, child.transform.parent);
            Near(deer.transform.position, child.transform.position);
            Assert.Equal(5, child.layer);
        }

        [Fact]
        public void ExportSceneWritesLevelJsonSplatsAndHeights()
        {
            Terrain terrain = LevelSetup.instance.terrain;
            float[,] raised = new float[1, 1] { { 1f } };
            // SetHeights takes x then y as base, so the single raised sample lands at pixel (2,3)
            // of the exported height map.
            terrain.terrainData.SetHeights(2, 3, raised);
            // Four distinct colours let the JSON check tell entries apart; a second component of 1
            // in the day entry rules out red and blue.
            LevelSetup.instance.ambientLights = new[] { Color.red, Color.green, Color.blue, Color.white };
            Host.ExecuteMenuItem("TXEditor/Export Scene as Level...");
            Host.Input("Level name", "Meadow");
            Host.DrawWindows();
            // The window shows the path relative to the folder above streaming assets, which is
            // what Demo_Game returns.
            Assert.Contains("Output path: " + Demo_Game + "/StreamingAssets/Original/Levels/Meadow.*", Host.Screen);
            Host.Press("Export");
            Host.DrawWindows();
            string prefix = Game + "/Original/Levels/Meadow";
            JObject level = JObject.Parse(File.ReadAllText(prefix + ".json"));
            Assert.Equal(20, (int)level["settings"]["playingAreaWidth"]);
            Assert.Equal(1f, (float)level["settings"]["ambientLights"]["day"][1]);
            Assert.Equal(new[] { "Logic/Spawn", "Logic/Trigger", "Nature/Deer", "Props/Lamp" }, level["assets"].Select(a => (string)a["prefabID"]).OrderBy(s => s));
            Assert.Equal(56f, (float)level["terrain"]["size"][0]);
            Texture2D height = new Texture2D(2, 2);
            height.LoadImage(File.ReadAllBytes(prefix + "_height.png"));
            Assert.Equal(33, height.width);
            Assert.Equal(1f, height.GetPixel(2, 3).r);
            // An untouched sample is expected to read back close to 128/255, to two decimal
            // places.
            Assert.Equal(128 / 255f, height.GetPixel(0, 0).r, 2);
            Texture2D splat = new Texture2D(2, 2);
            splat.LoadImage(File.ReadAllBytes(prefix + "_splat_0.png"));
            // Pixel (5,5) of the first splat map holds full weight in its red channel only.
            Assert.Equal(new Color(1, 0, 0, 0), splat.GetPixel(5, 5));
            // A successful export closes its own window.
            Assert.Empty(EditorWindow.open);

            // With an empty game path the error repeats only the fixed suffix of the output path.
            EditorPrefs.SetString("PathToGame", "");
            Host.ExecuteMenuItem("TXEditor/Export Scene as Level...");
            Host.Press("Export");
            Host.DrawWindows();
            Assert.Contains("Export scene: Error exporting scene!\nPath to game not found: /StreamingAssets/Original/Levels/", EditorUtility.dialogs);

            SceneRegistry.ClearScene();
            Host.ExecuteMenuItem("TXEditor/Export Scene as Level...");
            // Without a LevelSetup the menu stops with a dialog before any window opens.
            Assert.Contains("Level not set up properly: There is no LevelSetup script in the scene. Cannot export!", EditorUtility.dialogs);
        }
        static string Demo_Game { get { return Path.GetDirectoryName(Application.streamingAssetsPath); } }

        [Fact]
        public void AutoBlockingMarksRaisedTilesAndIsReplacedOnRerun()
        {
            TerrainData td = LevelSetup.instance.terrain.terrainData;
            float[,] patch = new float[2, 2] { { 0.75f, 0.75f }, { 0.75f, 0.75f } };
            // A 2×2 patch is raised at height-map index (6,6). The menu runs twice so the test can
            // check that the second run replaces the first run's group instead of adding another.
            td.SetHeights(6, 6, patch);
            Host.ExecuteMenuItem("TXEditor/Assets/Add auto blocking");
            Host.ExecuteMenuItem("TXEditor/Assets/Add auto blocking");
            Transform blocking = GameObject.Find("_AutoBlocking").transform;
            Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "_AutoBlocking"));
            var centres = blocking.Cast<Transform>().Select(t => t.position).ToList();
            Assert.NotEmpty(centres);
            foreach (Vector3 c in centres)
            {
                // Block centres sit at odd x, and the terrain sampled one unit back on x and z
                // must differ from 10 by more than 0.05, so only tiles over raised ground receive
                // a block.
                Assert.Equal(1, ((int)c.x) % 2);
                Assert.True(System.Math.Abs(LevelSetup.instance.terrain.SampleHeight(c - new Vector3(1, 0, 1)) - 10) > 0.05f);
            }
            Assert.Contains(new Vector3(3, 0, 3), centres);
            Assert.DoesNotContain(new Vector3(1, 0, 1), centres);
            // Each block is an instance of the ProxyBlock prefab.
            Assert.Equal("ProxyBlock", ((GameObject)PrefabUtility.GetPrefabParent(blocking.GetChild(0).gameObject)).name);
        }

        [Fact]
        public void TimeOfDayAndWeatherMenusSetTheChosenPair()
        {
            GameObject rain = new GameObject("RainFx");
            var toggler = rain.AddComponent<DayCycleWeatherToggler>();
            // With both sun flags false, the effect object should be shown only while the weather
            // is rain.
            toggler.showAtDaySun = false;
            toggler.showAtNightSun = false;
            // Day is already the current time, so its menu item is disabled. Running Night a
            // second time returns false because nothing would change.
            Assert.False(Host.MenuItemEnabled("TXEditor/Time of Day/Day"));
            Assert.True(Host.ExecuteMenuItem("TXEditor/Time of Day/Night"));
            // Night uses index 3 of the default ambient lights and Dawn uses index 0.
            Assert.Equal(LevelSetup.instance.defaultAmbientLights[3], RenderSettings.ambientLight);
            Assert.False(rain.activeSelf);
            Assert.False(Host.ExecuteMenuItem("TXEditor/Time of Day/Night"));
            Assert.True(Host.ExecuteMenuItem("TXEditor/Weather/Rain"));
            Assert.True(rain.activeSelf);
            Assert.False(Host.MenuItemEnabled("TXEditor/Weather/Rain"));
            Host.ExecuteMenuItem("TXEditor/Time of Day/Dawn");
            Assert.Equal(LevelSetup.instance.defaultAmbientLights[0], RenderSettings.ambientLight);
            Host.ExecuteMenuItem("TXEditor/Weather/Sun");
            Host.ExecuteMenuItem("TXEditor/Time of Day/Day");
            Assert.False(rain.activeSelf);
        }

        [Fact]
        public void NewSectorMakesSceneTerrainDataAndTrigger()
        {
            // With no panel answer queued, the command keeps the current level, whose name stays
            // DemoLevel.
            Host.ExecuteMenuItem("TXEditor/Create new Sector...");
            Assert.NotNull(LevelSetup.instance.GetComponent<LevelSetup>());
            Assert.Equal("DemoLevel", LevelSetup.instance.levelName);

            // The queued save path names the scene, and the sector takes "Sector_A" as its level
            // name.
            EditorUtility.panelAnswers.Enqueue("Assets/_Scenes/Sector_A.unity");
            Host.ExecuteMenuItem("TXEditor/Create new Sector...");
            LevelSetup setup = LevelSetup.instance;
            Assert.Equal("Sector_A", setup.levelName);
            Assert.Equal("_Editor", setup.name);
            Assert.Null(Camera.main);
            // The terrain data is saved as an asset in a folder named after the scene.
            TerrainData td = (TerrainData)AssetDatabase.LoadMainAssetAtPath("Assets/_Scenes/Sector_A/terrainData.asset");
            Assert.Same(td, setup.terrain.terrainData);
            Near(new Vector3(28, 20, 24), td.size);
            Near(new Vector3(-4, -10, -4), setup.terrain.transform.position);
            // Index (16,16) is the middle of the 33×33 height map, and a fresh sector starts it at
            // 0.5.
            Assert.Equal(0.5f, td.GetHeights(0, 0, 33, 33)[16, 16]);
            Assert.Single(td.splatPrototypes);
            Assert.True(setup.terrain.GetComponent<TerrainCollider>().isTrigger);
            Assert.False(setup.terrain.drawTreesAndFoliage);
            Assert.Contains("_Editor", File.ReadAllText("Assets/_Scenes/Sector_A.unity"));
            // A point on the new flat terrain samples at height 10, within three decimal places.
            Assert.Equal(10f, setup.terrain.SampleHeight(new Vector3(3, 0, 3)), 3);
        }

        [Fact]
        public void ModelImportAppliesSettingsByPath()
        {
            // The settings depend on the folder in the path. The upper-case .FBX extension must
            // still match.
            ModelImporter model = Host.ImportModel("Assets/Source Assets/Grp/_Models/Tree.FBX", null);
            Assert.Equal(1f, model.globalScale);
            Assert.Equal(ModelImporterMaterialName.BasedOnMaterialName, model.materialName);
            Assert.Equal(ModelImporterMaterialSearch.Everywhere, model.materialSearch);
            Assert.Equal(ModelImporterAnimationType.None, model.animationType);
            Assert.False(model.importAnimation);
            Assert.True(model.importMaterials);
            // Files in _Animations import animation without materials, normals or tangents.
            ModelImporter anim = Host.ImportModel("Assets/Source Assets/Grp/_Animations/tree@sway.fbx", null);
            Assert.False(anim.importMaterials);
            Assert.Equal(ModelImporterTangentSpaceMode.None, anim.normalImportMode);
            Assert.Equal(ModelImporterTangentSpaceMode.None, anim.tangentImportMode);
            Assert.True(anim.importAnimation);
            // A model outside Source Assets still gets scale 1 but uses the Generic animation
            // type.
            ModelImporter other = Host.ImportModel("Assets/Props/crate.fbx", null);
            Assert.Equal(1f, other.globalScale);
            Assert.Equal(ModelImporterAnimationType.Generic, other.animationType);
            // Under Dont_Scale the import keeps a scale of 0.01 and searches for materials
            // recursively upward.
            ModelImporter kept = Host.ImportModel("Assets/Source Assets/Dont_Scale/big.fbx", null);
            Assert.Equal(0.01f, kept.globalScale);
            Assert.Equal(ModelImporterMaterialSearch.RecursiveUp, kept.materialSearch);
        }
    }
}
