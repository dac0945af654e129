using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteLio.Tx;
using EvteLio.Tx.GameLogic;
using EvteLio.Tx.Helpers;
using EvteLio.Tx.JObjectSerialization;
using EvteLio.Tx.LevelEditor;
using EvteLio.Tx.View;
using Example;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using Xunit;
using JObject = EvteLio.Tx.JObjectSerialization.JObject;

namespace Tx.Tests
{
    public class GameTests : TestBase
    {
        /// <summary>
        /// Each property calls GameObject.Find on every read, so it always returns whatever object
        /// currently has that name, including a clone made after the original was destroyed; State
        /// is the Animator integer "State" on the Deer's Critter child.
        /// </summary>
        static AnimalAI Deer { get { return GameObject.Find("Deer").GetComponent<AnimalAI>(); } }
        static Transform Critter { get { return GameObject.Find("Deer/Critter").transform; } }
        static int State { get { return Critter.GetComponent<Animator>().GetInteger("State"); } }
        static CameraController Rig { get { return GameObject.Find("CameraRig").GetComponent<CameraController>(); } }
        static Transform Container { get { return GameObject.Find("CameraRig/CameraContainer").transform; } }

        static JObject RoundTrip(Dictionary<string, object> data)
        {
            // Read moves the reader onto the opening token before JObject.Deserialize takes it;
            // without it the reader has not reached any token yet.
            JsonReader reader = new JsonTextReader(new StringReader(JsonConvert.SerializeObject(data)));
            reader.Read();
            return JObject.Deserialize(reader);
        }

        [Fact]
        public void AnimalWalksItsWaypointsInTurnThenDiesOrOnlyIdles()
        {
            AnimalAI ai = Deer;
            // With idle and run chances at zero the deer can only walk, which is why every frame
            // below must show State 1.
            ai.idleProbability = 0;
            ai.runProbability = 0;
            var reached = new List<int>();
            // Runs at most 1500 frames, stopping early once five waypoint arrivals have been
            // logged.
            for (int f = 0; f < 1500 && reached.Count < 5; f++)
            {
                Host.Play(1);
                Assert.Equal(1, State);
                // A waypoint counts as reached within 0.35 units of the critter, and an index
                // equal to the last logged one is skipped, so lingering near a point logs it once.
                for (int w = 0; w < 3; w++)
                    if ((ai._wayPointsList[w].position - Critter.position).magnitude < 0.35f && (reached.Count == 0 || reached[reached.Count - 1] != w))
                        reached.Add(w);
            }
            // The first point reached is index 1 and visits wrap from 2 back to 0, showing the
            // waypoints are walked in list order.
            Assert.Equal(new[] { 1, 2, 0, 1, 2 }, reached);

            // After life hits 0 one frame is played before the position is taken, then fifty more
            // frames must leave State at -2 and the critter within 0.0001 of that spot.
            ai.life = 0;
            Host.Play(1);
            Vector3 at = Critter.position;
            Host.Play(50);
            Assert.Equal(-2, State);
            Near(at, Critter.position, 0.0001f);

            // A bare AnimalAI with no waypoints and the Animator starting at 5 must, after 100
            // frames, be invoking Idle with State 0 or -1 and still be at the origin.
            GameObject lone = new GameObject("Lone");
            GameObject critter = new GameObject("Critter");
            critter.transform.parent = lone.transform;
            critter.AddComponent<CharacterController>();
            critter.AddComponent<Animator>().SetInteger("State", 5);
            AnimalAI idler = lone.AddComponent<AnimalAI>();
            Host.Play(100);
            Assert.True(idler.IsInvoking("Idle"));
            Assert.Contains(critter.GetComponent<Animator>().GetInteger("State"), new[] { 0, -1 });
            Near(Vector3.zero, critter.transform.position, 0.0001f);
        }

        [Fact]
        public void AnimalSettingsAndWaypointsRoundTripThroughLevelJson()
        {
            AnimalAsset deer = GameObject.Find("Deer").GetComponent<AnimalAsset>();
            // A non-default run speed proves the value really travels through the JSON; walkSpeed
            // and minIdleTime below are the scene deer's own values.
            Deer.runSpeed = 4.5f;
            JObject data = RoundTrip(deer.Serialize());

            GameObject fresh = new GameObject("Fresh");
            // Gives the new object the same Critter child the scene's Deer has before the AnimalAI
            // is added.
            new GameObject("Critter").transform.parent = fresh.transform;
            AnimalAI ai = fresh.AddComponent<AnimalAI>();
            fresh.AddComponent<AnimalAsset>().Deserialize(data);
            Assert.Equal(4.5f, ai.runSpeed);
            Assert.Equal(1f, ai.walkSpeed);
            Assert.Equal(0.5f, ai.minIdleTime);
            Near(new Vector3(10, 0, 10), fresh.transform.position);
            // Waypoints come back as new objects named after the loading owner with suffixes 1 to
            // 3, and their local offsets are restored.
            Assert.Equal(new[] { "Fresh_WayPoint_1", "Fresh_WayPoint_2", "Fresh_WayPoint_3" }, ai._wayPointsList.Select(t => t.name));
            Near(new Vector3(0, 0, 0.5f), ai._wayPointsList[0].localPosition);
            Near(new Vector3(2, 0, 1), ai._wayPointsList[1].localPosition);
            Near(new Vector3(-1, 0, 2), ai._wayPointsList[2].localPosition);
        }

        [Fact]
        public void CameraRigRotatesPansWithinTheAreaZoomsAndDampsOutside()
        {
            CameraController rig = Rig;
            Host.Play(1);
            // The -99 start value lets the assertion show the event really fired, and with quarter
            // index 1.
            int rotated = -99;
            rig.OnCameraRotate += q => rotated = q;
            // With false the turn takes frames, so 400 frames are played before checking that it
            // lands on 135 degrees.
            rig.RotateTo(1, false);
            // A target far outside the area is clamped to (40, 3, 32); the scene view test draws
            // the area edges at x 40 and z 32.
            rig.PanTo(new Vector3(500, 3, 900), false);
            rig.Distance = 1;
            Host.Play(400);
            Assert.Equal(1, rotated);
            Assert.Equal(135f, Container.eulerAngles.y, 1);
            Near(new Vector3(40, 3, 32), Container.position, 0.05f);
            Near(new Vector3(0, 30, -5), GameObject.Find("scenecam").transform.localPosition);
            // With true the turn applies at once, since no frame is played: 135 plus one 90-degree
            // step gives 225.
            rig.Rotate(1, true);
            Assert.Equal(225f, Container.eulerAngles.y, 1);

            // A rig that starts outside the area is pulled back by the damping curve: 4 units out
            // shows 0.8 out.
            Host.Stop();
            // The container is moved while stopped, then the rig is cloned and the original
            // destroyed, so the copy starts up with its container already outside the area; one
            // frame later only x has changed.
            Container.position = new Vector3(-4, 0, 10);
            GameObject copy = (GameObject)Object.Instantiate(GameObject.Find("CameraRig"));
            Object.DestroyImmediate(GameObject.Find("CameraRig"));
            Host.Play(1);
            Near(new Vector3(-0.8f, 0, 10), copy.transform.Find("CameraContainer").position);
        }

        [Fact]
        public void InputRotatesPansAndDragsTheRig()
        {
            Host.Play(1);
            // Editor-only objects such as the grid and the editor camera do not exist once play
            // has started.
            Assert.Null(GameObject.Find("Grid"));
            Assert.Null(GameObject.Find("EditorSceneCamera"));
            // Holding Q and settling for 300 frames gives the same 135 degrees as RotateTo(1).
            Input.keysDown.Add(KeyCode.Q);
            Host.Play(300);
            Assert.Equal(135f, Container.eulerAngles.y, 1);

            Vector3 start = Container.position;
            // One frame of full Horizontal input, then 300 frames to settle, moves the rig 4 units
            // along its own right axis.
            Input.axes["Horizontal"] = 1;
            Host.Play(1);
            Input.axes["Horizontal"] = 0;
            Host.Play(300);
            Vector3 moved = Container.position - start;
            Assert.True(Vector3.Dot(moved.normalized, Container.right) > 0.99f, "moved " + moved);
            Near(Container.right * 4, moved, 0.05f);

            start = Container.position;
            // Right button (index 1) pressed at x 400, then the mouse moves 80 pixels right over
            // two frames; the rig must move more than 0.5 units the opposite way.
            Input.mousePosition = new Vector3(400, 300, 0);
            Input.buttonsDown.Add(1);
            Host.Play(1);
            Input.mousePosition = new Vector3(480, 300, 0);
            Host.Play(2);
            Vector3 drag = Container.position - start;
            Assert.True(drag.magnitude > 0.5f && Vector3.Dot(drag, Container.right) < 0, "dragged " + drag);

            // Releasing the button and settling keeps the drag from affecting the edge-pan
            // measurement that follows.
            Input.buttonsUp.Add(1);
            Host.Play(300);
            start = Container.position;
            // With fullScreen on, a mouse at the left screen edge for one frame pans 4 units left,
            // the same size as one keyboard pan.
            Screen.fullScreen = true;
            Input.mousePosition = new Vector3(0, 300, 0);
            Host.Play(1);
            Screen.fullScreen = false;
            Host.Play(300);
            Near(-Container.right * 4, Container.position - start, 0.05f);
        }

        [Fact]
        public void TimeOfDayTogglesObjectsAndSetsAmbientLight()
        {
            GameObject rainy = new GameObject("Puddles");
            DayCycleWeatherToggler t = rainy.AddComponent<DayCycleWeatherToggler>();
            // Clearing this flag hides the object in the night-and-rain case only; the sunny day
            // afterwards shows it again.
            t.showAtNightRain = false;
            LevelSetup level = LevelSetup.instance;
            level.SetTimeOfDay(DayCycle.Night, Weather.Rain);
            Assert.False(rainy.activeSelf);
            // With ambientLights unset the night colour comes from defaultAmbientLights index 3;
            // once ambientLights is set, Day uses index 1 (green) and Dawn uses index 0 (red).
            Assert.Equal(level.defaultAmbientLights[3], RenderSettings.ambientLight);
            level.ambientLights = new[] { Color.red, Color.green, Color.blue, Color.yellow };
            level.SetTimeOfDay(DayCycle.Day, Weather.Sun);
            Assert.True(rainy.activeSelf);
            Assert.Equal(Color.green, RenderSettings.ambientLight);
            level.SetTimeOfDay(DayCycle.Dawn, Weather.Rain);
            Assert.Equal(Color.red, RenderSettings.ambientLight);
        }

        /// <summary>
        /// Builds a TileWall whose line-of-sight, cover and movement renderers are child objects
        /// named name plus L, C and M.
        /// </summary>
        static TileWall Wall(string name)
        {
            GameObject g = new GameObject(name);
            return new TileWall {
                loSRenderer = Make(g, "L"), coverRenderer = Make(g, "C"), movementRenderer = Make(g, "M") };
        }
        static Renderer Make(GameObject parent, string name)
        {
            GameObject c = new GameObject(parent.name + name);
            c.transform.parent = parent.transform;
            return c.AddComponent<MeshRenderer>();
        }

        [Fact]
        public void LinkedTilesShareOneCountedWall()
        {
            // Linking a to b must leave both tiles holding b's south wall with refCount 2, and a's
            // own wall objects must be gone.
            TileView a = new GameObject("A").AddComponent<TileView>(), b = new GameObject("B").AddComponent<TileView>();
            a.northWall = Wall("aNorth");
            b.southWall = Wall("bSouth");
            a.tileToNorth = b;
            Assert.Null(GameObject.Find("aNorth/aNorthL"));
            Assert.Same(b.southWall, a.northWall);
            Assert.Equal(2, a.northWall.refCount);

            // The string shows the three renderers in L, C, M order with '-' for each one that is
            // off; IterateNext steps through combinations shared by both tiles.
            Assert.Equal("LCM", a.northWall.GetCurrenAsString());
            a.northWall.IterateNext();
            Assert.Equal("---", b.southWall.GetCurrenAsString());
            a.northWall.IterateNext();
            a.northWall.IterateNext();
            Assert.Equal("-C-", a.northWall.GetCurrenAsString());

            // Destroy on a shared wall lowers the count first: the first call keeps bSouth's
            // renderers and the second removes them.
            a.northWall.Destroy();
            Assert.NotNull(GameObject.Find("bSouth/bSouthL"));
            b.southWall.Destroy();
            Assert.Null(GameObject.Find("bSouth/bSouthL"));
            // A wall with no renderers reports all three as off.
            Assert.Equal("---", new TileWall().GetCurrenAsString());
        }

        [Fact]
        public void ModFilesResolveInPriorityOrderAndPruneMissingMods()
        {
            // The singleton is reset so FileManager reads the ModData.json written below instead
            // of earlier state.
            ResetSingleton(typeof(FileManager));
            string sa = Application.streamingAssetsPath;
            Directory.CreateDirectory(sa + "/Mods/ModA/Assets");
            Directory.CreateDirectory(sa + "/Mods/ModB/Assets");
            File.WriteAllText(sa + "/Mods/ModA/Assets/units.json", "a");
            File.WriteAllText(sa + "/Mods/ModB/Assets/only_b.json", "b");
            File.WriteAllText(sa + "/Original/Assets/only_b.json", "o");
            File.WriteAllBytes(sa + "/Original/Assets/Icon.png", new Texture2D(3, 2).EncodeToPNG());
            // ModA is active, Gone has no folder, and ModB is listed but inactive.
            File.WriteAllText(sa + "/Core/ModData.json", "[{\"path\":\"ModA\",\"active\":true},{\"path\":\"Gone\",\"active\":true},{\"path\":\"ModB\",\"active\":false}]");

            // A backslash path still resolves, and the active mod's copy wins over the Original
            // folder.
            Assert.Equal(sa + "/Mods/ModA/Assets/units.json", FileManager.GetModFile("Assets\\units.json"));
            // ModB's copy is ignored while ModB is inactive, so the Original file is returned.
            Assert.Equal(sa + "/Original/Assets/only_b.json", FileManager.GetModFile("Assets/only_b.json"));
            // A file found nowhere gives an empty string and logs an error that shows the path
            // with a leading slash.
            Assert.Equal("", FileManager.GetModFile("Assets/none.json"));
            Assert.Contains("Error: The file \"/Assets/none.json\" was not found in any of the mod paths!", Debug.messages);
            Assert.True(FileManager.ModPathExists("Assets"));
            Assert.Equal(sa + "/Mods/ModA/Assets", FileManager.GetModDirectory("Assets"));
            // Loading the mod list dropped the entry whose folder does not exist and rewrote the
            // file.
            Assert.DoesNotContain("Gone", File.ReadAllText(sa + "/Core/ModData.json"));

            // An unknown mod gets a new entry with active false, and SaveModData later writes it
            // to the file.
            JObject c = FileManager.GetPathData("ModC");
            Assert.False(c.GetValue("active").As<bool>());
            // Turning ModB on in memory changes lookups at once, with no save or reload needed.
            FileManager.GetPathData("ModB").values["active"] = new JValue(true);
            Assert.Equal(sa + "/Mods/ModB/Assets/only_b.json", FileManager.GetModFile("Assets/only_b.json"));
            FileManager.SaveModData();
            string saved = File.ReadAllText(sa + "/Core/ModData.json");
            Assert.Contains("ModC", saved);

            // A name that differs from the real file only in letter case is still reported as
            // existing.
            Assert.True(FileManager.FileExists(sa + "/Original/Assets/icon.PNG"));
            Assert.False(FileManager.FileExists(sa + "/Nowhere/icon.png"));
            // LoadImage decodes the PNG written above (3 by 2 pixels) and returns null for a
            // missing file.
            Texture2D icon = FileManager.LoadImage(sa + "/Original/Assets/Icon.png");
            Assert.Equal(3, icon.width);
            Assert.Null(FileManager.LoadImage(sa + "/Original/Assets/none.png"));
        }

        [Fact]
        public void AssetIndexLoadsFromBundlesFilesAndResources()
        {
            // Both singletons are reset so the asset index is rebuilt from the index files written
            // below.
            ResetSingleton(typeof(FileManager));
            ResetSingleton(typeof(AssetManager));
            string assets = Application.streamingAssetsPath + "/Original/Assets";
            Directory.CreateDirectory(assets + "/icons");
            Texture2D png = new Texture2D(4, 4);
            png.SetPixel(1, 2, Color.red);
            File.WriteAllBytes(assets + "/icons/flag.png", png.EncodeToPNG());
            // FileResources.json pairs an id with a path under Assets; in Resources.json a
            // one-element entry uses the resource path as its id, while a two-element entry maps
            // an id to a resource path.
            File.WriteAllText(assets + "/FileResources.json", "[[\"flag\", \"icons/flag.png\"]]");
            File.WriteAllText(assets + "/Resources.json", "[[\"mat\"], [\"Nature/Rock\", \"Materials/Stone\"]]");
            Material mat = new Material { name = "mat" }, stone = new Material { name = "Stone" };
            Resources.registry["mat"] = mat;
            Resources.registry["Materials/Stone"] = stone;

            // A loaded prefab gets its id stamped on AssetView.prefabID, and a second lookup
            // returns the same cached instance.
            GameObject oak = AssetManager.Instance.GetAsset<GameObject>("Nature/Trees/Oak");
            Assert.Equal("Nature/Trees/Oak", oak.GetComponent<AssetView>().prefabID);
            Assert.Same(oak, AssetManager.Instance.GetAsset<GameObject>("Nature/Trees/Oak"));
            Assert.Equal(Color.red, AssetManager.Instance.GetAsset<Texture2D>("flag").GetPixel(1, 2));
            Assert.Same(mat, AssetManager.Instance.GetAsset<Material>("mat"));
            // Resources.json is read last, so it overrides the bundle's entry for the same id.
            Assert.Same(stone, AssetManager.Instance.GetAsset<Material>("Nature/Rock"));
            // An unknown id returns null and logs an error.
            Assert.Null(AssetManager.Instance.GetAsset<GameObject>("missing"));
            Assert.Contains("Error: No asset with the id of missing", Debug.messages);

            // Two unloads in a row, followed by a lookup that still succeeds, show that unloading
            // clears loaded assets but keeps the index usable.
            AssetManager.Instance.UnloadAllAssets();
            AssetManager.Instance.UnloadAllAssets();
            Assert.NotNull(AssetManager.Instance.GetAsset<GameObject>("Buildings/Hut"));
        }

        [Fact]
        public void LevelAssetsSaveAndLoadThroughJson()
        {
            LightAsset lamp = GameObject.Find("Lamp").GetComponent<LightAsset>();
            lamp.transform.eulerAngles = new Vector3(0, 90, 0);
            lamp.LightReference.type = LightType.Spot;
            lamp.LightReference.range = 7;
            // The lamp is rotated and its light changed before saving, so the loaded copy must
            // carry these values, not prefab defaults.
            JObject lampData = RoundTrip(lamp.Serialize());
            GameObject lamp2 = new GameObject("Lamp2");
            lamp2.AddComponent<Light>();
            LightAsset light2 = lamp2.AddComponent<LightAsset>();
            light2.Deserialize(lampData);
            Assert.Equal("Props/Lamp", light2.prefabID);
            Near(new Vector3(6, 2, 6), lamp2.transform.position);
            Assert.Equal(90f, lamp2.transform.eulerAngles.y, 2);
            Assert.Equal(new Color(1, 0.8f, 0.6f, 1), light2.LightReference.color);
            Assert.Equal(LightType.Spot, light2.LightReference.type);
            Assert.Equal(7f, light2.LightReference.range);

            SpawnAsset spawn = GameObject.Find("Spawn").GetComponent<SpawnAsset>();
            spawn.faction = EvteLio.Tx.Entities.Units.UnitFaction.Faction2;
            spawn.onClickTriggers = new[] { new Trigger { uniqueID = "click_1", conditionScript = "", effectScript = "clicked = true" } };
            // A fresh GameLogicManager exists before deserializing, so the spawn's click trigger
            // has a manager to register with.
            new GameLogicManager();
            SpawnAsset spawn2 = new GameObject("S").AddComponent<SpawnAsset>();
            spawn2.Deserialize(RoundTrip(spawn.Serialize()));
            Assert.Equal(EvteLio.Tx.Entities.Units.UnitFaction.Faction2, spawn2.faction);
            Assert.Equal("Soldier", spawn2.unitID);
            // The loaded spawn gets a generated name that begins with its faction and the Guard
            // marker.
            Assert.StartsWith("Faction2_Guard_", spawn2.name);
            Assert.Equal("click_1", spawn2.onClickTriggers.Single().uniqueID);
            // Activating the trigger runs its effect script in Lua, which the condition then reads
            // back.
            spawn2.onClickTriggers[0].Activate("");
            Assert.True(EvteLio.Lua.LuaManager.Instance.RunCondition("", "return clicked"));

            TriggerView view = GameObject.Find("ZoneTrigger").GetComponent<TriggerView>();
            TileZone zone = GameObject.Find("Zone").GetComponent<TileZone>();
            // A zone on its own saves nothing; its tiles are saved through the TriggerView that
            // lists it.
            Assert.Null(zone.Serialize());
            GameObject second = new GameObject("Zone2");
            // With block size 2, position (10, 12) is tile (5, 6), and an x scale of 2 covers
            // tiles 5 and 6.
            second.transform.position = new Vector3(10, 0, 12);
            second.transform.localScale = new Vector3(2, 1, 1);
            // The null entry in tileZones must be tolerated during saving.
            view.tileZones = new[] { zone, second.AddComponent<TileZone>(), null };
            TriggerView view2 = new GameObject("T2").AddComponent<TriggerView>();
            view2.Deserialize(RoundTrip(view.Serialize()));
            Assert.Equal("DemoLevel_zone", view2.trigger.uniqueID);
            // (4..6, 6..7) from the first zone and (5..6, 6) from the second, listed once each.
            Assert.Equal(6, view2.tilePositions.Length);
            // The second zone's two tiles are already among the first zone's six, so the count
            // stays 6, listed row z 6 then row z 7.
            Assert.Equal(new[] { 4, 5, 6, 4, 5, 6 }, view2.tilePositions.Select(t => t.x));

            // A saved ProxyAsset loads once, as itself.
            ProxyAsset proxy = new GameObject("P").AddComponent<ProxyAsset>();
            proxy.prefabID = "General/ProxyBlock";
            ProxyAsset proxy2 = new GameObject("P2").AddComponent<ProxyAsset>();
            proxy2.Deserialize(RoundTrip(proxy.Serialize()));
            Assert.Equal("General/ProxyBlock", proxy2.prefabID);
            // Deserializing must not add a second ProxyAsset component to the object.
            Assert.Single(proxy2.GetComponents<ProxyAsset>());

            GlobalLightAsset sun = new GameObject("Sun").AddComponent<GlobalLightAsset>();
            sun.transform.localEulerAngles = new Vector3(80, 20, 0);
            Host.Select(sun.gameObject);
            // Entering 0,5,0 in the inspector's Position field for the selected sun ends with a
            // local rotation of (90, 0, 0) instead of the starting (80, 20, 0).
            Host.Input("Position", "0,5,0");
            Host.DrawInspector();
            Near(new Vector3(90, 0, 0), sun.transform.localEulerAngles, 0.01f);
        }

        [Fact]
        public void ZoneCoversItsScaleInTilesFromItsBlockPosition()
        {
            TileZone zone = GameObject.Find("Zone").GetComponent<TileZone>();
            var tiles = zone.GetTilePositions();
            // The zone covers 3 by 2 tiles starting from its block position, listed row by row.
            Assert.Equal(new[] { "4,6", "5,6", "6,6", "4,7", "5,7", "6,7" }, tiles.Select(t => t.x + "," + t.z));
            zone.transform.localScale = new Vector3(0.4f, 1, 3);
            // An x scale of 0.4 covers no whole tile, so the result is empty even though z is 3.
            Assert.Empty(zone.GetTilePositions());
        }

        [Fact]
        public void HelpersFindSetAndMeasure()
        {
            Transform deer = GameObject.Find("Deer").transform;
            // An empty name returns the starting transform itself, and an unknown name returns
            // null.
            Assert.Same(deer, TransformHelper.FindChildRecursively(deer, ""));
            Assert.Null(TransformHelper.FindChildRecursively(deer, "Nope"));
            Transform cam = TransformHelper.FindChildRecursively(GameObject.Find("CameraRig").transform, "scenecam");
            Assert.Equal("CameraRig/CameraContainer/scenecam", TransformHelper.GetHierarchy(cam.gameObject));
            Assert.Equal("CameraRig", TransformHelper.FindParent("CameraRig", cam).name);
            Assert.Null(TransformHelper.FindParent("Nope", cam));
            Assert.NotNull(TransformHelper.GetComponentInParent<CameraController>(cam));
            GameObject.Find("CameraRig").tag = "Player";
            Assert.Equal("CameraRig", TransformHelper.FindTransformWithTagInParents(cam, "Player").name);
            Assert.Null(TransformHelper.FindTransformWithTagInParents(cam, "Enemy"));
            // A failed tag search returns null and logs an error.
            Assert.Contains("Error: Cannot find tag Enemy in parents", Debug.messages);

            GameObject box = new GameObject("Box");
            Renderer r1 = Make(box, "1"), r2 = Make(box, "2");
            r2.transform.position = new Vector3(4, 0, 0);
            Bounds b = TransformHelper.GetBoundsOfAllChildMeshes(box.transform);
            // The size (5, 1, 1) is the span of two 1-unit boxes centred at x 0 and x 4, running
            // from -0.5 to 4.5; a tree with no child meshes gives zero size.
            Near(new Vector3(5, 1, 1), b.size);
            Assert.Equal(Vector3.zero, TransformHelper.GetBoundsOfAllChildMeshes(deer).size);

            // Round sends 2.5 to 2 (round half to even), and Floor sends -1.2 to -2; Divide and
            // Multiply show that the block size is 2 on every axis.
            Assert.Equal(new Vector3(2, -1, 2), new Vector3(1.6f, -1.2f, 2.5f).Round());
            Assert.Equal(new Vector3(1, -2, 2), new Vector3(1.6f, -1.2f, 2.5f).Floor());
            Assert.Equal(new Vector3(2, 3, 4), new Vector3(4, 6, 8).Divide(TXSetup.blockSize));
            Assert.Equal(new Vector3(8, 12, 16), new Vector3(4, 6, 8).Multiply(TXSetup.blockSize));

            AnimalAI ai = deer.GetComponent<AnimalAI>();
            // SetField writes a field by name; ListMembers prints lines such as "name : type =
            // value"; an unknown field name throws NullReferenceException.
            ReflectionHelper.SetField(ai, "_onlyIdle", true);
            Assert.Contains("_onlyIdle : System.Boolean = True", ReflectionHelper.ListMembers(ai));
            Assert.Throws<System.NullReferenceException>(() => ReflectionHelper.SetField(ai, "nope", 1));

            // Children are still present until SceneRegistry.FlushDestroys runs; passing true
            // removes them immediately.
            TransformHelper.DestroyAllChildren(box.transform);
            Assert.Equal(2, box.transform.childCount);
            SceneRegistry.FlushDestroys();
            Assert.Equal(0, box.transform.childCount);
            TransformHelper.DestroyAllChildren(deer, true);
            Assert.Equal(0, deer.childCount);
        }

        [Fact]
        public void SceneViewPassDrawsEachGizmo()
        {
            LevelSetup.instance.showGrid = true;
            Host.DrawSceneView();
            string screen = Host.Screen;
            // AnimalAI's loop: three blue lines, back to the first waypoint.
            Assert.Contains("line (12.00, 0.00, 11.00) -> (9.00, 0.00, 12.00) RGBA(0.000, 0.000, 1.000, 1.000)", screen);
            // Gizmo points are the deer position (10, 0, 10) plus its waypoint offsets, for
            // example (2, 0, 1) giving (12, 0, 11) and (0, 0, 0.5) giving (10, 0, 10.5).
            Assert.Contains("line (9.00, 0.00, 12.00) -> (10.00, 0.00, 10.50) RGBA(0.000, 0.000, 1.000, 1.000)", screen);
            Assert.Contains("sphere (10.00, 0.00, 10.50) r=0.085 RGBA(0.000, 1.000, 1.000, 0.800)", screen);
            Assert.Contains("line (9.00, 0.00, 13.00) -> (8.00, 0.00, 12.00) RGBA(0.000, 1.000, 0.000, 1.000)", screen);
            // The yellow and red lines are the area edges at x 40 and z 32, the same limits
            // panning is clamped to.
            Assert.Contains("line (40.00, 0.00, 0.00) -> (40.00, 0.00, 32.00) RGBA(1.000, 0.920, 0.016, 1.000)", screen);
            Assert.Contains("line (0.00, 0.00, 32.00) -> (0.00, 0.00, 0.00) RGBA(1.000, 0.000, 0.000, 1.000)", screen);
            // This white line at x 2 comes from the grid, so it must be drawn only while showGrid
            // is on.
            Assert.Contains("line (2.00, 0.00, 0.00) -> (2.00, 0.00, 32.00) RGBA(1.000, 1.000, 1.000, 1.000)", screen);
            LevelSetup.instance.showGrid = false;
            Host.DrawSceneView();
            // Host.Screen keeps growing, so only the output after the first pass is checked for
            // the grid line.
            Assert.DoesNotContain("line (2.00, 0.00, 0.00) -> (2.00, 0.00, 32.00) RGBA(1.000, 1.000, 1.000, 1.000)", Host.Screen.Substring(screen.Length));
        }
    }
}
