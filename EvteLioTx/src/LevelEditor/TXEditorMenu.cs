/*
 * Editor menu commands for processing assets, creating objects, exporting levels, adding auto
 * blocking and previewing lighting. The two static fields hold the last chosen time of day and
 * weather. Each option has a validate method that disables the option already active. Each action
 * updates one field and passes both fields to LevelSetup.instance.SetTimeOfDay, so changing the
 * weather keeps the chosen time, and changing the time keeps the weather.
 */
using System;
using UnityEditor;
using EvteLio.Tx;
using EvteLio.Tx.View;
using EvteLio.Tx.LevelEditor;
using EvteLio.Tx.Helpers;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
    public static class TXEditorMenu
    {
        /// <summary>
        /// Plain static state that starts at Day and Sun; nothing here reads the scene's actual
        /// lighting to set it.
        /// </summary>
        static DayCycle currentDayTime = DayCycle.Day;
        static Weather currentWeather = Weather.Sun;

        [MenuItem("TXEditor/Assets/Clean Scene Assets files")]
        static void CleanUpSourceAssetsFolder() {
            AssetsTool.CleanUpSourceAssetsFolder();
        }

		[MenuItem("TXEditor/Assets/Check IDs on assets")]
		static void CleanUpIDsOnAssets() {
    		AssetsTool.CleanUpIDsOnAssets();
		}

        [MenuItem("TXEditor/Assets/Create prefab from selected FBXs", false, 2)]
        static void CreatePrefabs()
        {

            // Refuses to run while a level scene is open, showing a dialog and leaving the
            // selection untouched.
            if (AssetsTool.IsSceneAGameLevel())
            {
                EditorUtility.DisplayDialog("Level scene open", "This function is not available if a level scene is open. Please open an empty scene and try again!","OK");
                return;
            }

            //Loop all selected gameobject-prefabs
            UnityEngine.Object[] selection = Selection.GetFiltered(typeof(GameObject), SelectionMode.Assets | SelectionMode.TopLevel);
            // Only top-level GameObject assets are considered, and of those only paths ending in
            // .fbx in any letter case, so "Model.FBX" counts while prefabs are skipped.
            foreach (UnityEngine.Object selected in selection)
            {
                string selectedPath = AssetDatabase.GetAssetPath(selected);
                if (selectedPath.ToLowerInvariant().EndsWith(".fbx")) {
                    AssetsTool.CreateAssetViewPrefab(selectedPath);
                }
            }

            // Cleanup runs once after all prefabs are created, even when no FBX was selected.
            AssetsTool.CleanUpSourceAssetsFolder();

        }

        [MenuItem("GameObject/Create Child #&n")]
        static void CreateChild()
        {
            GameObject go = new GameObject();
            // Registered for undo right after creation, so one undo removes the new object.
            Undo.RegisterCreatedObjectUndo(go, "Created child GameObject");
            go.name = "GameObject";
            // With no selection the object stays at the scene root with its default transform.
            // Otherwise it becomes a child at the parent's origin, with identity rotation and unit
            // scale, and takes the parent's layer.
            if (Selection.activeTransform != null)
            {
                go.transform.parent = Selection.activeTransform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = new Vector3(1, 1, 1);
                go.layer = Selection.activeGameObject.layer;
            }
            // Selecting the new object means repeated Shift+Alt+N presses nest each new child
            // under the previous one.
            Selection.activeGameObject = go;
        }

        /// <summary>
        /// Exports the scene as a level.
        /// </summary>
        [MenuItem("TXEditor/Export Scene as Level...", false, 0)]
        static void ExportScene()
        {
        	ExportLevelWindow.Init();
        }

        [MenuItem("TXEditor/Open Camera Control", false, 1)]
        static void OpenCameraControl() {
        	CameraControlWindow.Init();
        }

        /// <summary>
        /// Places a proxy block on every tile where the terrain is not at ground height
        /// </summary>
        [MenuItem("TXEditor/Assets/Add auto blocking")]
        static void AddBlockingToNonGround()
        {
            // Any earlier _AutoBlocking root is destroyed first, so running the command again
            // replaces the blocks instead of adding a second set.
            GameObject block = GameObject.Find("_AutoBlocking");
            if (block != null) {
                GameObject.DestroyImmediate(block);
            }
            block = new GameObject("_AutoBlocking");
            block.transform.position = Vector3.zero;

            GameObject blockProxy = AssetDatabase.LoadAssetAtPath("Assets/Source Assets/General/ProxyBlock.prefab", typeof(GameObject)) as GameObject;
            Vector3 pos = Vector3.zero;

            int c = 0;
            for (int z = 0; z < LevelSetup.instance.playingAreaDepth; z++) {
                pos.z = z * TXSetup.blockSize.z;
                for (int x = 0; x < LevelSetup.instance.playingAreaWidth; x++) {
                    pos.x = x * TXSetup.blockSize.x;

                    // The height is sampled at the tile's lower x,z corner: tile x=2, z=3 samples
                    // at (2 * blockSize.x, 0, 3 * blockSize.z).
                    float height = LevelSetup.instance.terrain.SampleHeight(pos);
                    // Tiles within 0.05 of height 10 count as ground: a height of 9.97 gets no
                    // block, while 10.2 gets one.
                    if (Mathf.Abs(height - 10f) > 0.05f) {
                        //Add this block here
                        GameObject newBlock = PrefabUtility.InstantiatePrefab(blockProxy) as GameObject;
                        newBlock.name = "block "+c;
                        newBlock.transform.parent = block.transform;
                        // Blocks are named in placement order, with z rows outer and x inner. Each
                        // is shifted by blockSizeHalf on x and z from the sampled corner.
                        newBlock.transform.position = pos + new Vector3(TXSetup.blockSizeHalf.x, 0, TXSetup.blockSizeHalf.z);
                        c++;
                    }
                }
            }
        }

        [MenuItem("TXEditor/Time of Day/Dawn", true)]
        static bool SetTimeOfDawnValidate() {
            // Returning false greys out the option for the time that is already active.
            return currentDayTime != DayCycle.Dawn;
        }

        [MenuItem("TXEditor/Time of Day/Dawn", false)]
        static void SetTimeOfDawn()
        {
            currentDayTime = DayCycle.Dawn;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }

        [MenuItem("TXEditor/Time of Day/Day", true)]
        static bool SetTimeOfDayValidate() {
            return currentDayTime != DayCycle.Day;
        }

        [MenuItem("TXEditor/Time of Day/Day", false)]
        static void SetTimeOfDay()
        {
            currentDayTime = DayCycle.Day;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }

        [MenuItem("TXEditor/Time of Day/Dusk", true)]
        static bool SetTimeOfDuskValidate() {
            return currentDayTime != DayCycle.Dusk;
        }

        [MenuItem("TXEditor/Time of Day/Dusk", false)]
        static void SetTimeOfDusk()
        {
            currentDayTime = DayCycle.Dusk;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }

        [MenuItem("TXEditor/Time of Day/Night", true)]
        static bool SetTimeOfNightValidate() {
            return currentDayTime != DayCycle.Night;
        }

        [MenuItem("TXEditor/Time of Day/Night", false)]
        static void SetTimeOfNight()
        {
            currentDayTime = DayCycle.Night;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }

        [MenuItem("TXEditor/Weather/Sun", true)]
        static bool SetWeatherSunValidate() {
            return currentWeather != Weather.Sun;
        }

        [MenuItem("TXEditor/Weather/Sun", false)]
        static void SetWeatherSun()
        {
            currentWeather = Weather.Sun;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }

        [MenuItem("TXEditor/Weather/Rain", true)]
        static bool SetWeatherRainValidate() {
            return currentWeather != Weather.Rain;
        }

        [MenuItem("TXEditor/Weather/Rain", false)]
        static void SetWeatherRain()
        {
            currentWeather = Weather.Rain;
            LevelSetup.instance.SetTimeOfDay(currentDayTime, currentWeather);
        }
    }
}
