using System;
using EvteLio.Tx.View;
using UnityEditor;
using System.IO;
using EvteLio.Tx.Helpers;
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
	/// <summary>
	/// Inspector for LevelSetup that edits the playing area size, sector and mod names, and the
	/// four ambient light colours.
	/// </summary>
	[CustomEditor(typeof(LevelSetup))]
	public class LevelSetupEditor : Editor
	{

		private LevelSetup levelSetup;
		private int terrainWidth;
		private int terrainDepth;
		private bool defaultAmbientValues = false;

		/// <summary>
		/// The size fields start from the stored playing area. The default ambient toggle starts on
		/// whenever fewer than four ambient colours are stored, since the colour fields below index
		/// 0 to 3.
		/// </summary>
		void OnEnable() {
			levelSetup = this.target as LevelSetup;
			terrainDepth = levelSetup.playingAreaDepth;
			terrainWidth = levelSetup.playingAreaWidth;

			if (levelSetup.ambientLights == null || levelSetup.ambientLights.Length < 4) {
				defaultAmbientValues = true;
			} else {
				defaultAmbientValues = false;
			}
		}

		void UpdateTerrain() {
			// Registers the terrain, its data and its transform for undo before its size and
			// position change, so the resize can be undone in one step.
			Undo.RegisterCompleteObjectUndo(new UnityEngine.Object[] { levelSetup.terrain, levelSetup.terrain.terrainData, levelSetup.terrain.transform }, "Playing area updated");
			UpdateTerrain(levelSetup, terrainWidth, terrainDepth);
		}

		/// <summary>
		/// Updates the terrain. This is used when a new level is created 
		/// and after a size change made in the editor
		/// </summary>
		/// <param name="terrainWidth">Terrain width (in blocks)</param>
		/// <param name="terrainDepth">Terrain depth (in blocks</param>
		static void UpdateTerrain(LevelSetup levelSetup, int terrainWidth, int terrainDepth) {
			levelSetup.playingAreaWidth = terrainWidth;
			levelSetup.playingAreaDepth = terrainDepth;

			// The terrain spans the playing area plus a non-accessible border on both sides. With
			// a width of 10 blocks and a border of 2, the width is (10 + 2 + 2) * blockSize.x.
			levelSetup.terrain.terrainData.size = new Vector3((levelSetup.playingAreaWidth + TXSetup.nonAccessibleAreaSize + TXSetup.nonAccessibleAreaSize) * TXSetup.blockSize.x, levelSetup.terrain.terrainData.size.y, (levelSetup.playingAreaDepth + TXSetup.nonAccessibleAreaSize + TXSetup.nonAccessibleAreaSize) * TXSetup.blockSize.z);
			// Shifts the terrain by one border width so that playing area block (0,0) sits at the
			// world origin. Moving it down by half its height puts the mid height (0.5) at y = 0.
			levelSetup.terrain.transform.position = new Vector3(-TXSetup.nonAccessibleAreaSize * TXSetup.blockSize.x, -levelSetup.terrain.terrainData.size.y / 2, -TXSetup.nonAccessibleAreaSize * TXSetup.blockSize.z);

			levelSetup.terrain.Flush();
		}

		[MenuItem("TXEditor/Create new Sector...")]
		static void CreateNewLevel() {

			// Lets the user save the open scene first, because a new scene replaces it below.
			EditorApplication.SaveCurrentSceneIfUserWantsTo();
			
			//Get path to scene
			string pathToScene = EditorUtility.SaveFilePanelInProject("Save sector", "Sector_X", "unity", "", "Assets/_Scenes");
			
			
			// An empty path means the save panel was cancelled, so nothing is created.
			if (string.IsNullOrEmpty(pathToScene))
			{
				return;
			}
			
			//Get scene name
			string sceneName = Path.GetFileNameWithoutExtension(pathToScene);

			//Get path to sector
			string pathToSector = pathToScene.Substring(0, pathToScene.Length - Path.GetFileName(pathToScene).Length - 1);
			//Create the level folder if it does not exist
			if (!Directory.Exists(Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/') + 1) + pathToSector + "/"+sceneName))
			{
				// The folder is named after the scene and later holds the scene's own terrain data
				// asset.
				AssetDatabase.CreateFolder(pathToSector,sceneName);
			}

			// A fresh scene starts with a main camera; it is destroyed on the next line, and the
			// editor prefab is placed in its stead.
			EditorApplication.NewScene();

			//Delete the default camera
			UnityEngine.Object.DestroyImmediate(Camera.main.gameObject);

			GameObject baseEditorPrefab = AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Prefabs/_Editor.prefab") as GameObject;
			TerrainData defaultTerrainData = AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Prefabs/DefaultTerrainData.asset") as TerrainData;

			//Place the editing base structure
			GameObject editor = PrefabUtility.InstantiatePrefab(baseEditorPrefab) as GameObject;

			LevelSetup setup = editor.GetComponent<LevelSetup>();
			setup.name = "_Editor";
			setup.levelName = sceneName;

			//Create terrain control

			//Create terrain data object in the sector folder
			string terrainDataPath = AssetDatabase.GenerateUniqueAssetPath(pathToSector+"/"+sceneName+"/terrainData.asset");
			// Each sector gets its own TerrainData asset, so editing one sector's terrain never
			// alters the shared default asset.
			TerrainData terrainData = new TerrainData();
		
			AssetDatabase.CreateAsset(terrainData, terrainDataPath);
			AssetDatabase.Refresh();
			
			// Resolutions are copied before the heights array is built, because the array
			// dimension comes from heightmapResolution.
			terrainData.alphamapResolution = defaultTerrainData.alphamapResolution;
			terrainData.baseMapResolution = defaultTerrainData.baseMapResolution;
			terrainData.heightmapResolution = defaultTerrainData.heightmapResolution;
			terrainData.SetDetailResolution(defaultTerrainData.detailResolution, 8);
			terrainData.size = defaultTerrainData.size;

			float[,] heights = new float[terrainData.heightmapResolution, terrainData.heightmapResolution];

			for (int y = 0; y < terrainData.heightmapResolution; y++) {
				for (int x = 0; x < terrainData.heightmapResolution; x++) {
					// Every height sample is set to 0.5, half the terrain height. After the
					// downward shift in UpdateTerrain this places the flat ground at y = 0.
					heights[x, y] = 0.5f;
				}
			}

			terrainData.SetHeights(0, 0, heights);
			// The splat array is cloned so the new terrain's texture list is a separate array from
			// the default asset's.
			terrainData.splatPrototypes = defaultTerrainData.splatPrototypes.Clone() as SplatPrototype[];

			GameObject terrainGameObject = Terrain.CreateTerrainGameObject(terrainData);
			Terrain terrain = terrainGameObject.GetComponent<Terrain>();
			terrain.name = "_Terrain";
			setup.terrain = terrain;

			//Hack to set non-public terrain-fields!?
			ReflectionHelper.SetField(terrain, "m_DrawTreesAndFoliage", false);

			terrain.castShadows = false;
			terrain.detailObjectDensity = 1;
			terrain.detailObjectDistance = 80;
			terrain.heightmapMaximumLOD = 0;
			terrain.heightmapPixelError = 5;
			terrain.materialTemplate = AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Materials/Terrain.mat") as UnityEngine.Material;
			terrain.treeBillboardDistance = 50;
			terrain.treeCrossFadeLength = 5;
			terrain.treeDistance = 2000;
			terrain.treeMaximumFullLODCount = 50;
			// This position is overwritten by UpdateTerrain on the next line.
			terrain.transform.position = new Vector3(-19.2f, -10, -19.2f);
            // Sizes and places the terrain using the playing area size that the editor prefab's
            // LevelSetup already holds.
            UpdateTerrain(setup, setup.playingAreaWidth, setup.playingAreaDepth);
			
			TerrainCollider terrainCollider = setup.terrain.GetComponent<TerrainCollider>();
			// The terrain collider is set as a trigger so it takes part in raycasts without
			// physically blocking objects.
			terrainCollider.isTrigger = true;
			
			EditorApplication.SaveScene(pathToScene);
		}

		/// <summary>
		/// Draws the editor GUI
		/// </summary>
		public override void OnInspectorGUI() {

			EditorGUILayout.PrefixLabel("Playin Area size:");
			EditorGUI.indentLevel = 1;
			terrainWidth = EditorGUILayout.IntField("width", terrainWidth);
			terrainDepth = EditorGUILayout.IntField("depth", terrainDepth);


			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// The entered width and depth only reach the terrain when this button is pressed;
			// typing into the fields alone changes nothing.
			if (GUILayout.Button("Update terrain")) {
				levelSetup.playingAreaDepth = terrainDepth;
				levelSetup.playingAreaWidth = terrainWidth;
				UpdateTerrain();
				EditorUtility.SetDirty(levelSetup);
			}
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.Space();
			// The edits below go straight to the component, so it is recorded for undo first and
			// marked dirty at the end when anything changed.
			Undo.RecordObject(levelSetup, "Level setup changed");
			levelSetup.levelName = EditorGUILayout.TextField("Sector name", levelSetup.levelName);
			levelSetup.modName = EditorGUILayout.TextField("Mod", levelSetup.modName);

			bool useDefaultAmbientLights = EditorGUILayout.Toggle ("Use deafult ambient light settings", defaultAmbientValues);

			// Reacts only when the toggle flips. Switching to defaults clears the custom colours;
			// switching off assigns a copy of the default colours as the custom ones, so its four
			// entries can be indexed below.
			if (useDefaultAmbientLights != defaultAmbientValues) {
				defaultAmbientValues = useDefaultAmbientLights;

				if (defaultAmbientValues) {
					levelSetup.ambientLights = null;
				} else {
					// A copy, so editing the colours below leaves defaultAmbientLights as it is.
					levelSetup.ambientLights = levelSetup.defaultAmbientLights.Clone() as Color[];
				}

			}

			if (!defaultAmbientValues) {

				EditorGUI.indentLevel++;
				levelSetup.ambientLights[0] = EditorGUILayout.ColorField("Dawn", levelSetup.ambientLights[0]);
				levelSetup.ambientLights[1] = EditorGUILayout.ColorField("Day", levelSetup.ambientLights[1]);
				levelSetup.ambientLights[2] = EditorGUILayout.ColorField("Dusk", levelSetup.ambientLights[2]);
				levelSetup.ambientLights[3] = EditorGUILayout.ColorField("Night", levelSetup.ambientLights[3]);
				EditorGUI.indentLevel--;

			}

			if (GUI.changed) {
				EditorUtility.SetDirty(levelSetup);
			}
		}
	}
}
