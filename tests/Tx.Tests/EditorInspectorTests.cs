/*
 * Exercises the level editor's windows and inspectors by drawing them through Host and reading the
 * drawn text back from Host.Screen. Pass clears that buffer, runs one draw and returns only that
 * draw's text, so assertions never see an earlier pass. Crate makes or reuses a crate prefab whose
 * AssetView rounds positions and snaps rotation to right angles, and places one instance of it.
 * LastVertical reads the rectangle of the last vertical group drawn, so clicks can be aimed at
 * tile grid cells. Tests reset private static fields through reflection because static values
 * persist from one test to the next.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using EvteLio.Tx;
using EvteLio.Tx.LevelEditor;
using EvteLio.Tx.View;
using UnityEditor;
using UnityEngine;
using UnityStandIn;
using Xunit;
using EventType = UnityEngine.EventType;

namespace Tx.Tests
{
    public class EditorInspectorTests : TestBase
    {
        public EditorInspectorTests()
        {
            // xUnit builds a new instance for each test, so every test starts with isPublicEditor
            // false.
            TXSetup.isPublicEditor = false;
        }

        static void SetStatic(System.Type type, string field, object value)
        {
            // The field must be static and non-public; a wrong name makes GetField return null,
            // and SetValue then throws.
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        static string Pass(System.Action draw)
        {
            Host.ClearScreen();
            draw();
            return Host.Screen;
        }

        /// <summary>A prefab with an AssetView, and one instance of it in the scene.</summary>
        static AssetView Crate(bool closed, Vector3 position, float yaw)
        {
            GameObject g = new GameObject("crate");
            AssetView v = g.AddComponent<AssetView>();
            v.prefabID = "Grp/crate";
            v.positionSnapping = PositionSnaps.Round;
            v.rotationSnapping = RotationSnaps.RightAngles;
            v.assetInitialized = closed;
            GameObject prefab = (GameObject)AssetDatabase.LoadMainAssetAtPath("Assets/Source Assets/Grp/crate.prefab");
            // An existing prefab is reused, so closed and the snap settings only take effect when
            // a test first creates it. Later calls in the same test return instances of the stored
            // prefab, which is why some tests set assetInitialized on the instance afterwards.
            if (prefab == null) prefab = PrefabUtility.CreatePrefab("Assets/Source Assets/Grp/crate.prefab", g);
            Object.DestroyImmediate(g);
            // The template object is already destroyed, so the returned AssetView belongs to a
            // fresh prefab instance with the given position and yaw.
            GameObject inst = (GameObject)PrefabUtility.InstantiatePrefab(prefab);
            inst.transform.position = position;
            inst.transform.eulerAngles = new Vector3(0, yaw, 0);
            return inst.GetComponent<AssetView>();
        }

        static Rect LastVertical(string screen)
        {
            // Last throws if no vertical group was drawn in the pass.
            string line = screen.Split('\n').Last(l => l.Contains("BeginVertical ("));
            // For a line ending "BeginVertical (10,20,300,200)", the text after '(' is
            // "10,20,300,200)". Trimming ')' and splitting on commas yields four floats, parsed
            // with the invariant culture so the decimal point works under any locale.
            float[] v = line.Substring(line.IndexOf('(') + 1).TrimEnd(')').Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Rect(v[0], v[1], v[2], v[3]);
        }

        [Fact]
        public void AssetsPanelShowsBundleTreeSelectsAndDragsCopiesIntoTheScene()
        {
            // Clearing the cached tree forces the panel to load the bundle tree again when it
            // opens.
            SetStatic(typeof(AssetsPanel), "rootItems", null);
            Host.ExecuteMenuItem("TXEditor/Open Assets Panel");
            Assert.True(TXSetup.isPublicEditor);
            Host.Press("Toggle");
            string screen = Pass(Host.DrawWindows);
            Assert.Contains("Label Trees", screen);
            Assert.Contains("Label Rock (30,40,100,18)", screen);
            // A mouse-down at (30,65) selects Rock, and the next pass draws its label as
            // highlighted.
            Host.SetEvent(EventType.MouseDown, new Vector2(30, 65));
            Host.DrawWindows();
            Assert.Contains("Label Rock (highlighted)", Pass(Host.DrawWindows));

            Host.SetEvent(EventType.MouseDrag, new Vector2(30, 65));
            Host.DrawWindows();
            // A drag-update over the scene view creates a preview instance near the origin.
            // Further updates move that same instance, so only one Rock exists.
            Host.SetEvent(EventType.DragUpdated, new Vector2(400, 300));
            Host.DrawSceneView();
            GameObject preview = GameObject.Find("Rock");
            Near(Vector3.zero, preview.transform.position, 0.05f);
            Host.SetEvent(EventType.DragUpdated, new Vector2(500, 300));
            Host.DrawSceneView();
            Assert.Single(Object.FindObjectsOfType<AssetView>().Where(a => a.name == "Rock"));
            Assert.True(preview.transform.position.x > 1 && preview.transform.position.y == 0);
            // Dropping keeps the preview and selects it.
            Host.SetEvent(EventType.DragPerform, new Vector2(500, 300));
            Host.DrawSceneView();
            Assert.Same(preview, Selection.activeGameObject);

            Host.SetEvent(EventType.MouseDrag, new Vector2(30, 65));
            Host.DrawWindows();
            Host.SetEvent(EventType.DragUpdated, new Vector2(300, 300));
            Host.DrawSceneView();
            Assert.Equal(2, Object.FindObjectsOfType<AssetView>().Count(a => a.name == "Rock"));
            // A drag that exits instead of dropping removes its preview again.
            Host.SetEvent(EventType.DragExited, new Vector2(300, 300));
            Host.DrawSceneView();
            Assert.Single(Object.FindObjectsOfType<AssetView>().Where(a => a.name == "Rock"));
            // A later drag started elsewhere places no copy of the cancelled one.
            DragAndDrop.PrepareStartDrag();
            // Dragging an unrelated scene object afterwards must not bring back the cancelled
            // Rock.
            DragAndDrop.objectReferences = new Object[] { GameObject.Find("Lamp") };
            Host.SetEvent(EventType.DragUpdated, new Vector2(300, 300));
            Host.DrawSceneView();
            Assert.Single(Object.FindObjectsOfType<AssetView>().Where(a => a.name == "Rock"));

            // Closed and opened again, the panel loads its tree anew, so its items still drag.
            EditorWindow.open.ToList().ForEach(w => w.Close());
            Host.ExecuteMenuItem("TXEditor/Open Assets Panel");
            Host.Press("Toggle");
            Host.DrawWindows();
            Host.SetEvent(EventType.MouseDrag, new Vector2(30, 65));
            Host.DrawWindows();
            Host.SetEvent(EventType.DragUpdated, new Vector2(300, 300));
            Host.DrawSceneView();
            // Two Rocks are counted: the one placed earlier and the new preview.
            Assert.Equal(2, Object.FindObjectsOfType<AssetView>().Count(a => a.name == "Rock"));

            // Without a game folder the bundle can't load, and the panel says so.
            EditorWindow.open.ToList().ForEach(w => w.Close());
            // Deleting the game path leaves the bundle unloadable, and the panel shows a warning
            // instead of the tree.
            EditorPrefs.DeleteKey("PathToGame");
            Host.ExecuteMenuItem("TXEditor/Open Assets Panel");
            Assert.Contains("HelpBox Warning: The asset bundle is not loaded!", Pass(Host.DrawWindows));
        }

        [Fact]
        public void CameraControlFollowsTheRigAndTogglesTheGrid()
        {
            // useGameCamera is reset before the test and again at its end so no other test
            // inherits it.
            SetStatic(typeof(CameraControlWindow), "useGameCamera", false);
            Host.ExecuteMenuItem("TXEditor/Open Camera Control");
            SceneView view = SceneView.lastActiveSceneView;
            view.pivot = new Vector3(30, 0, 50);
            view.rotation = Quaternion.Euler(40, 100, 0);
            Host.Press("Game Camera");
            Host.DrawWindows();
            Transform rig = GameObject.Find("CameraRig/CameraContainer").transform;
            // From a scene view pivot at (30,0,50) turned to yaw 100, the rig is expected at
            // (30,0,32) with yaw 135.
            Near(new Vector3(30, 0, 32), rig.position, 0.05f);
            Assert.Equal(135f, rig.eulerAngles.y, 1);
            Assert.Equal("Untagged", GameObject.Find("CameraRig/CameraContainer/scenecam").tag);
            // After 80 ticks of 0.1 s, the scene view pivot has followed the rig and the view size
            // has settled at sqrt(12²+10²), about 15.62.
            Host.EditorTicks(80, 0.1f);
            Near(rig.position, view.pivot, 0.2f);
            Assert.Equal(Mathf.Sqrt(12 * 12 + 10 * 10), view.size, 1);
            Host.Press("Show Grid");
            Host.DrawWindows();
            Assert.True(LevelSetup.instance.showGrid);
            SetStatic(typeof(CameraControlWindow), "useGameCamera", false);

            EditorWindow.open.ToList().ForEach(w => w.Close());
            // Once the scene camera no longer has its expected name, or the scene has no level,
            // the window refuses to open.
            GameObject.Find("CameraRig/CameraContainer/scenecam").name = "cam";
            Host.ExecuteMenuItem("TXEditor/Open Camera Control");
            Assert.Empty(EditorWindow.open);
            SceneRegistry.ClearScene();
            Host.ExecuteMenuItem("TXEditor/Open Camera Control");
            Assert.Empty(EditorWindow.open);
        }

        [Fact]
        public void LevelSetupInspectorResizesTerrainAndEditsNamesAndAmbientColours()
        {
            Host.Select(GameObject.Find("_Editor"));
            // The width and depth inputs are queued but take effect only on "Update terrain", so
            // the first pass still reads a width of 20.
            Host.Input("width", "12");
            Host.Input("depth", "9");
            Assert.Contains("Toggle [Use deafult ambient light settings] = True", Pass(Host.DrawInspector));
            Assert.Equal(20, LevelSetup.instance.playingAreaWidth);
            Host.Press("Update terrain");
            Host.Input("Sector name", "Hills");
            Host.Input("Mod", "MyMod");
            // Pressing the toggle turns off the default colours and shows per-time colour fields;
            // the Night value goes to index 3 and the defaults stay unchanged.
            Host.Press("Use deafult ambient light settings");
            Host.Input("Night", "0.1,0.2,0.3,1");
            string screen = Pass(Host.DrawInspector);
            LevelSetup level = LevelSetup.instance;
            Assert.Equal(12, level.playingAreaWidth);
            // A 12×9 playing area gives a terrain 32 wide and 26 deep, while the terrain's offset
            // stays at (-4,-10,-4).
            Near(new Vector3(32, 20, 26), level.terrain.terrainData.size);
            Near(new Vector3(-4, -10, -4), level.terrain.transform.position);
            Assert.Equal("Hills", level.levelName);
            Assert.Equal("MyMod", level.modName);
            Assert.Contains("ColorField [Dawn]", screen);
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 1), level.ambientLights[3]);
            Assert.NotEqual(level.ambientLights[3], level.defaultAmbientLights[3]);
        }

        [Fact]
        public void AssetViewSnapsClosesReopensAndClones()
        {
            LevelSetup.instance.levelName = "WorkbenchScene";
            // The open crate starts off the grid at yaw 100. The first inspector pass snaps it to
            // (4,0,6) and yaw 90.
            AssetView crate = Crate(false, new Vector3(3.4f, 0.3f, 5.2f), 100);
            Host.Select(crate.gameObject);
            string screen = Pass(Host.DrawInspector);
            Near(new Vector3(4, 0, 6), crate.transform.position);
            Assert.Equal(90f, crate.transform.eulerAngles.y, 2);
            Assert.Contains("Button [Close Asset Setup (apply prefab)]", screen);
            Assert.Contains("Property [Snap position] = Round", screen);

            Host.Input("Snap position", "Floor");
            Host.DrawInspector();
            crate.transform.position = new Vector3(3.4f, 0, 5.2f);
            // While the mouse drags in the scene view, the crate keeps its unsnapped position and
            // only _Logic sits at the snapped spot. The crate itself snaps on mouse-up.
            Host.SetEvent(EventType.MouseDrag, new Vector2(100, 100));
            Host.DrawSceneView();
            Transform logic = crate.transform.Find("_Logic");
            Near(new Vector3(2, 0, 6), logic.position);
            Near(new Vector3(3.4f, 0, 5.2f), crate.transform.position);
            Host.SetEvent(EventType.MouseUp, new Vector2(100, 100));
            Host.DrawSceneView();
            Near(new Vector3(3, 0, 5), crate.transform.position);
            Near(new Vector3(2, 0, 6), logic.position);

            // Closing applies the prefab as closed with locked geometry and leaves _Logic out of
            // the prefab.
            Host.Press("Close Asset Setup (apply prefab)");
            Host.DrawInspector();
            GameObject prefab = (GameObject)PrefabUtility.GetPrefabParent(crate.gameObject);
            Assert.True(prefab.GetComponent<AssetView>().assetInitialized);
            Assert.True(prefab.GetComponent<AssetView>().geometryLocked);
            Assert.Null(prefab.transform.Find("_Logic"));
            Assert.Contains("Button [Edit Blocking]", Pass(Host.DrawInspector));
            Host.Press("Edit Blocking");
            Host.DrawInspector();
            Assert.False(crate.assetInitialized);

            // A ctrl+click in the scene view clones the selected asset from its prefab at the
            // clicked point, near the origin, keeping the source's yaw.
            Host.SetEvent(EventType.MouseDown, new Vector2(400, 300), 0, EventModifiers.Control);
            Host.DrawSceneView();
            GameObject clone = Selection.activeGameObject;
            Assert.NotSame(crate.gameObject, clone);
            Assert.Same(prefab, PrefabUtility.GetPrefabParent(clone));
            Near(Vector3.zero, clone.transform.position, 0.1f);
            Assert.Equal(crate.transform.eulerAngles.y, clone.transform.eulerAngles.y, 2);

            // Outside the WorkbenchScene level a closed asset shows a read-only prefab ID and an
            // entity ID. It warns that blocking is editable only in that scene and hides the "Edit
            // Blocking" button.
            LevelSetup.instance.levelName = "DemoLevel";
            crate.assetInitialized = true;
            Host.Select(crate.gameObject);
            screen = Pass(Host.DrawInspector);
            Assert.Contains("TextField [Prefab ID] = Grp/crate (disabled)", screen);
            Assert.Contains("Property [Unique Entity ID] = ", screen);
            Assert.Contains("HelpBox Warning: Blocking can only be modified in the designated WorkbenchScene scene!", screen);
            Assert.DoesNotContain("Edit Blocking", screen);
            Host.Select(prefab);
            Assert.Contains("Property [Unique Entity ID] = ", Pass(Host.DrawInspector));
        }

        [Fact]
        public void TileSetupBuildsBlocksAndPaintsBlocksSidesAndLayers()
        {
            LevelSetup.instance.levelName = "WorkbenchScene";
            AssetView crate = Crate(false, Vector3.zero, 0);
            Host.Select(crate.gameObject);
            Host.Press("Create Tiles");
            Host.DrawInspector();
            // A width of 3, depth of 2 and height of 2 give 3×2×2 = 12 blocks, each with one
            // _Logic child and one tileData entry.
            Host.Input("Tiles width", "3");
            Host.Input("Tiles depth", "2");
            Host.Input("Tiles height", "2");
            Host.Press("Apply");
            Host.DrawInspector();
            Transform logic = crate.transform.Find("_Logic");
            Assert.Equal(12, logic.childCount);
            Assert.Equal(12, crate.tileData.Count);
            Assert.Equal("Block_01_01_02", logic.GetChild(11).name);
            Near(new Vector3(4, 2, 2), logic.GetChild(11).localPosition);

            Host.Press("Blocks");
            // The cover flag of the brush is set off before painting.
            Host.Input("Provides Cover", "false");
            // The grid rectangle comes from this pass so the click offsets below stay relative to
            // wherever the grid was drawn.
            Rect grid = LastVertical(Pass(Host.DrawInspector));
            // Blocks of other layers are hidden while layer 0 is selected.
            Assert.False(logic.Find("Block_01_00_00").gameObject.activeSelf);
            Host.SetEvent(EventType.MouseDown, new Vector2(grid.x + 32 + 47 + 10, grid.y + 59));
            Host.DrawInspector();
            // The clicked cell (1,1,0) blocks line of sight and movement without giving cover, its
            // west side matches, and tile 0 stays untouched.
            BlockData cell = crate.tileData[crate.GetBlockIndexFromPosition(1, 1, 0)];
            Assert.True(cell.property.BlockLoS && cell.property.BlockMovement && !cell.property.ProvidesCover);
            Assert.True(cell.sideWest.BlockLoS && !cell.sideWest.ProvidesCover);
            Assert.False(crate.tileData[0].property.BlockLoS);
            Assert.Contains("Texture icon_L-M.png", Pass(Host.DrawInspector));

            Host.Press("Sides");
            Host.Input("Block Line Of Sight", "false");
            grid = LastVertical(Pass(Host.DrawInspector));
            // In side mode the click sets only tile 0's south side, to block movement without
            // blocking line of sight.
            Host.SetEvent(EventType.MouseDown, new Vector2(grid.x + 32 + 20, grid.y + 111));
            Host.DrawInspector();
            Assert.True(crate.tileData[0].sideSouth.BlockMovement && !crate.tileData[0].sideSouth.BlockLoS);
            Assert.False(crate.tileData[0].sideNorth.BlockMovement || crate.tileData[0].property.BlockMovement);

            // Selecting layer 1 shows that layer's blocks and hides those of layer 0.
            Host.Input("VerticalSlider", "1");
            Host.DrawInspector();
            Assert.True(logic.Find("Block_01_00_00").gameObject.activeSelf);
            Assert.False(logic.Find("Block_00_00_00").gameObject.activeSelf);
            Assert.Contains("Label Layer : 1", Pass(Host.DrawInspector));
            // Apart from the first entry, the tile icons are eight distinct textures.
            Assert.Equal(8, EditorResources.tileIcons.Skip(1).Distinct().Count());

            // Lowering the height below the selected layer brings the layer down with it.
            Host.Press("Setup");
            Host.DrawInspector();
            Host.Input("Tiles height", "1");
            Host.Press("Apply");
            Host.DrawInspector();
            Host.Press("Blocks");
            Assert.Contains("Label Layer : 0", Pass(Host.DrawInspector));
        }

        [Fact]
        public void LightZoneAndTransformInspectorsEditTheirValues()
        {
            // The light and zone inspectors run with isPublicEditor true; the crate part below
            // runs with it false.
            TXSetup.isPublicEditor = true;
            Host.Select(GameObject.Find("Lamp"));
            string screen = Pass(Host.DrawInspector);
            Assert.Contains("Property [Type] = Point", screen);
            // Spot Angle appears only after the type becomes Spot, and it starts at 30.
            Assert.DoesNotContain("Property [Spot Angle]", screen);
            Host.Input("Type", "Spot");
            Host.Input("Intensity", "2.5");
            Host.Input("Color", "0,0,1,1");
            Host.DrawInspector();
            Light light = GameObject.Find("Lamp").GetComponent<Light>();
            Assert.Equal(LightType.Spot, light.type);
            Assert.Equal(2.5f, light.intensity);
            Assert.Equal(Color.blue, light.color);
            Assert.Contains("Property [Spot Angle] = 30", Pass(Host.DrawInspector));

            Host.Select(GameObject.Find("Zone"));
            Host.Input("Width", "5");
            Host.Input("Depth", "0");
            Host.DrawInspector();
            // A depth of 0 leaves a z scale of 1.
            Near(new Vector3(5, 1, 1), GameObject.Find("Zone").transform.localScale);

            TXSetup.isPublicEditor = false;
            AssetView crate = Crate(false, new Vector3(4, 0, 2), 0);
            Host.Select(crate.gameObject);
            // The crate at x 4 shows East as 2. Entering 3 moves it to x 6, and a yaw of 100 snaps
            // to 90.
            Assert.Contains("FloatField [East] = 2", Pass(Host.DrawInspector));
            Host.Input("East", "3");
            Host.Input("Rotation", "0,100,0");
            Host.DrawInspector();
            Near(new Vector3(6, 0, 2), crate.transform.position);
            Assert.Equal(90f, crate.transform.eulerAngles.y, 2);
            // A cell-centred asset above the ground keeps its cell and height on an edit.
            AssetView raised = Crate(false, new Vector3(3, 2, 5), 0);
            // The snap mode is set on this instance after creation because Crate reuses the prefab
            // made above.
            raised.positionSnapping = PositionSnaps.Floor;
            Host.Select(raised.gameObject);
            Host.Input("Rotation", "0,90,0");
            Host.DrawInspector();
            // A rotation edit leaves the raised, cell-centred crate at its cell and at height 2.
            Near(new Vector3(3, 2, 5), raised.transform.position);

            AssetView closed = Crate(false, Vector3.zero, 0);
            // Marked closed on the instance because the reused prefab is still open.
            closed.assetInitialized = true;
            GameObject part = new GameObject("part");
            part.transform.parent = closed.transform;
            Host.Select(part);
            Host.DrawInspector();
            // Drawing the inspector for a part of a closed asset moves the selection up to the
            // asset's root.
            Assert.Same(closed.gameObject, Selection.activeGameObject);

            Host.Select(GameObject.Find("Grid"));
            Host.Input("Position", "1,2,3");
            Host.Input("Scale", "2,2,2");
            Host.DrawInspector();
            Near(new Vector3(1, 2, 3), GameObject.Find("Grid").transform.position);
            Near(new Vector3(2, 2, 2), GameObject.Find("Grid").transform.localScale);
        }

        [Fact]
        public void GameObjectHeaderEditsAndAppliesOrRevertsPrefabs()
        {
            GameObject src = new GameObject("barrel");
            src.AddComponent<BoxCollider>();
            GameObject prefab = PrefabUtility.CreatePrefab("Assets/Props/barrel.prefab", src);
            Object.DestroyImmediate(src);
            GameObject barrel = (GameObject)PrefabUtility.InstantiatePrefab(prefab);
            Host.Select(barrel);
            Host.Input("Layer", "4");
            Host.Input("Tag", "Player");
            Host.Press("Static");
            // Layer, tag and static edits make the instance differ from its prefab, so a Revert
            // button appears.
            Assert.Contains("Button [Revert]", Pass(Host.DrawInspector));
            Assert.True(barrel.isStatic && barrel.layer == 4 && barrel.tag == "Player");
            Host.Press("Apply");
            Host.DrawInspector();
            Assert.Equal(4, prefab.layer);
            // The instance's layer is changed after Apply, so reverting must bring back 4, the
            // value just applied to the prefab.
            barrel.layer = 7;
            Host.Press("Revert");
            Host.DrawInspector();
            Assert.Equal(4, barrel.layer);
            Host.Input("TextField", "Barrel2");
            Host.Press("Toggle");
            Host.DrawInspector();
            Assert.Equal("Barrel2", barrel.name);
            Assert.False(barrel.activeSelf);
            // The Select button selects the prefab asset itself.
            Host.Press("Select");
            Host.DrawInspector();
            Assert.Same(prefab, Selection.activeObject);

            Host.Select(GameObject.Find("Lamp"));
            string screen = Pass(Host.DrawInspector);
            // An object with an AssetView gets a help box instead of Apply and Revert.
            Assert.Contains("HelpBox None: To apply AssetView objects open the asset for editing and close it again.", screen);
            Assert.DoesNotContain("Button [Revert]", screen);
        }

        [Fact]
        public void AssetGroupLockKeepsItsTransformWhileSelected()
        {
            GameObject group = new GameObject("Group");
            group.transform.position = new Vector3(1, 0, 0);
            AssetGroup g = group.AddComponent<AssetGroup>();
            Host.Select(group);
            Assert.Contains("HelpBox Warning: The group is not positioned at 0,0,0!", Pass(Host.DrawInspector));
            // Drawing the inspector marks the group as selected.
            Assert.True(g.selected);
            Host.Press("Lock Transform");
            Host.DrawInspector();
            Assert.True(g.lockTransform);
            Assert.Equal(HideFlags.NotEditable, group.transform.hideFlags);
            // While the group is selected and locked, one editor tick restores its position to
            // (1,0,0).
            group.transform.position = new Vector3(5, 5, 5);
            Host.EditorTicks(1, 0.1f);
            Near(new Vector3(1, 0, 0), group.transform.position);
            // With nothing selected the flag clears, and later moves are kept.
            Host.Select();
            Host.DrawInspector();
            Assert.False(g.selected);
            group.transform.position = new Vector3(5, 5, 5);
            Host.EditorTicks(1, 0.1f);
            Near(new Vector3(5, 5, 5), group.transform.position);
        }

        [Fact]
        public void RowsWarnOnAssetViewsNotYetClosed()
        {
            // Lamp is closed and a new open crate is added, so Deer and the crate are the only
            // rows expected to warn.
            GameObject.Find("Lamp").GetComponent<AssetView>().assetInitialized = true;
            Crate(false, Vector3.zero, 0);
            string[] rows = Pass(Host.DrawRows).Split('\n');
            // Finds the row whose trimmed text is "Row <name>" and checks that the next drawn line
            // is the warning icon box.
            System.Func<string, bool> warned = row => rows[System.Array.FindIndex(rows, l => l.Trim() == "Row " + row) + 1].Contains("Box exclamation_icon.png");
            Assert.True(warned("Deer"));
            Assert.False(warned("Lamp"));
            Assert.False(warned("Grid"));
            // The crate prefab's row is named by its asset path.
            Assert.True(warned("Assets/Source Assets/Grp/crate.prefab"));
        }

        [Fact]
        public void PreferencesPaneSetsTheGameFolder()
        {
            // Clearing the cached path makes PathToGame read the preference again.
            SetStatic(typeof(Preferences), "_pathToGame", null);
            Host.Input("Game data folder", "/games/tx");
            Host.DrawPreferences("TXEditor");
            Assert.Equal("/games/tx", Preferences.PathToGame);
            EditorUtility.panelAnswers.Enqueue("/picked/data");
            // The "..." button takes the path from the queued folder answer and stores it under
            // the "PathToGame" key.
            Host.Press("...");
            Host.DrawPreferences("TXEditor");
            Assert.Equal("/picked/data", EditorPrefs.GetString("PathToGame"));
            EditorPrefs.DeleteKey("PathToGame");
            // With the key gone, reading PathToGame returns null and shows the dialog checked
            // next.
            Assert.Null(Preferences.PathToGame);
            Assert.Contains("Absolute path to game: Error exporting asset bundle!\nPath to game not set up in preferences.", EditorUtility.dialogs);
        }
    }
}
