/*
 * Builds a grid of block objects under a '_Logic' child of the asset and lets the user edit
 * line-of-sight, cover and movement flags on one horizontal layer at a time. OnSceneInspectorGUI
 * drives it on each GUI pass: Setup mode sizes and rebuilds the grid from assetView.tileData,
 * Blocks mode writes a whole block and its four sides, and Sides mode writes a single side.
 * ApplyInitialSetup fills the blocks array in y, then z, then x order, so block (x, y, z) sits at
 * y*width*depth + z*width + x; the mouse lookups, the Sides drawing and the layer visibility rely
 * on that order. Edits go to the block views and mark assetView dirty.
 */
using System;
using UnityEditor;
using UnityEngine;
using EvteLio.Tx.View;

namespace EvteLio.Tx.LevelEditor
{
	public class TileSetupSubEditor : SubEditorBase
	{
		/// <summary>
		/// Static, so the foldout state is shared by every instance of this editor.
		/// </summary>
		static bool editorOpen = true;

		private Transform logicTransform;
		private BlockView[] blocks;

		private string[] editType = new string[] { "Setup", "Blocks", "Sides" };
		private int currentEditTypeIndex = 0;
		private int blockLayer = 0;
		/// <summary>
		/// Pending grid size from the Setup sliders; it reaches assetView only when
		/// ApplyInitialSetup runs.
		/// </summary>
		private int tmpWidth = 1;
		private int tmpDepth = 1;
		private int tmpHeight = 1;

		/// <summary>
		/// Static toggle values shared by the Blocks and Sides modes and by every instance; each
		/// click writes all three to its target.
		/// </summary>
		static bool editLoS = true, 
					editCover = true,
					editMovement = true;

		public TileSetupSubEditor(AssetView assetView, SerializedObject serializedObject) : base (assetView, serializedObject)
		{
			Reconstruct();
		}

		/// <summary>
		/// Reloads the pending size from the stored asset size and rebuilds, so any unapplied
		/// slider changes are dropped.
		/// </summary>
		public void Reconstruct()
		{
			tmpWidth = assetView.width;
			tmpDepth = assetView.depth;
			tmpHeight = assetView.height;

			ApplyInitialSetup();
		}

		private void InitialSetupEditor()
		{
			EditorGUI.indentLevel = 1;
			// Each size is held between 1 and 30 here; only the remove button below brings the
			// stored size to 0.
			tmpWidth = EditorGUILayout.IntSlider("Tiles width", tmpWidth, 1, 30);
			tmpDepth = EditorGUILayout.IntSlider("Tiles depth", tmpDepth, 1, 30);
			tmpHeight = EditorGUILayout.IntSlider("Tiles height", tmpHeight, 1, 30);

			EditorGUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if(GUILayout.Button("Remove all tiles"))
			{
				// An empty grid removes the block objects and the tile data, as on a new asset.
				assetView.width = assetView.height = assetView.depth = 0;
				Reconstruct();
				// Reconstruct left an empty array here; either null or empty sends the inspector
				// back to the Create Tiles button.
				blocks = null;
			}

			EditorGUILayout.Space();
			if(GUILayout.Button("Apply"))
			{
				ApplyInitialSetup();
			}

			EditorGUILayout.EndHorizontal();
		}

		/// <summary>
		/// Throws away any existing '_Logic' child together with its blocks, creates a fresh one at
		/// identity under the asset, then instantiates one Block prefab per cell and loads each
		/// from its tile data. DestroyImmediate is needed because deferred destruction does not run
		/// in edit mode.
		/// </summary>
		private void ApplyInitialSetup()
		{
			logicTransform = assetView.transform.Find("_Logic");
			if(logicTransform != null)
			{
				GameObject.DestroyImmediate(logicTransform.gameObject);
			}

			logicTransform = new GameObject().transform;
			logicTransform.name = "_Logic";
			logicTransform.parent = assetView.transform;
			logicTransform.localPosition = Vector3.zero;
			logicTransform.localRotation = Quaternion.identity;
			logicTransform.localScale = Vector3.one;

			GameObject blockPrefab = AssetDatabase.LoadMainAssetAtPath("Assets/EditorAssets/_Prefabs/Block.prefab") as GameObject;
			BlockView[] _blocks = new BlockView[tmpWidth * tmpDepth * tmpHeight];

			int index = 0;
			for(int y = 0; y < tmpHeight; ++y)
			{
				for(int z = 0; z < tmpDepth; ++z)
				{
					for(int x = 0; x < tmpWidth; ++x)
					{
						BlockView block = (GameObject.Instantiate(blockPrefab) as GameObject).GetComponent<BlockView>();
						block.transform.parent = logicTransform;
						block.transform.localRotation = Quaternion.identity;
						// Cells are placed by scaling (x, y, z) componentwise by
						// TXSetup.blockSize, so cell (2, 1, 0) lands at twice the x size along x
						// and once the y size along y.
						block.transform.localPosition = Vector3.Scale(new Vector3(x, y, z), TXSetup.blockSize);
						// Indices are zero-padded to two digits: y 3, z 12, x 5 gives
						// Block_03_12_05.
						block.name = "Block_" + y.ToString().PadLeft(2, '0') + "_" + z.ToString().PadLeft(2, '0') + "_" + x.ToString().PadLeft(2, '0');

						_blocks[index] = block;

						BlockData tmpData = assetView.GetBlockAtLocalTileUnitPosition(x, z, y);
						if(tmpData == null)
						{
							// To avoid null pointer exceptions, create object and add to data
							tmpData = new BlockData();
							assetView.tileData.Add(tmpData);
						}

						block.FromData(tmpData);
						index++;
					}
				}
			}

			// Clean inactive tiles in data
			while(assetView.tileData.Count > _blocks.Length)
			{
				// Drops trailing entries once the data outnumbers the blocks: a list of 27 rebuilt
				// as a 2 by 2 by 2 grid loses its last 19.
				assetView.tileData.RemoveAt(assetView.tileData.Count - 1);
			}

			blocks = _blocks;

			// The dimensions are written only after the grid is built. The selected layer stays
			// within the new height.
			assetView.width = tmpWidth;
			assetView.height = tmpHeight;
			assetView.depth = tmpDepth;
			// With height 0, Min gives -1 and Max lifts it back to 0.
			blockLayer = Mathf.Max(0, Mathf.Min(blockLayer, tmpHeight - 1));
		}

		/// <summary>
		/// Draws the toggle column, the grid for the selected layer and the layer slider; a click
		/// or drag over a cell writes the three toggles to the block's own property and to all four
		/// of its sides.
		/// </summary>
		private void BlocksEditor()
		{
			EditorGUILayout.HelpBox("Changing blocks will overwrite the sides of the block.\nSet the block first, then sides!", MessageType.Info);
			EditorGUILayout.Space();

			EditorGUILayout.BeginHorizontal();

			// Drawing block button
			Rect layoutRect;
			BlockView block;

			EditorGUILayout.BeginVertical(GUILayout.Width(25));
			EditorGUILayout.Space();

			editLoS			= GUILayout.Toggle(editLoS,			new GUIContent(EditorResources.tileIcon_L__, "Block Line Of Sight"), EditorResources.imageButtonStyle);
			editCover		= GUILayout.Toggle(editCover,		new GUIContent(EditorResources.tileIcon__C_, "Provides Cover"), EditorResources.imageButtonStyle);
			editMovement	= GUILayout.Toggle(editMovement,	new GUIContent(EditorResources.tileIcon___M, "Block "), EditorResources.imageButtonStyle);
			EditorGUILayout.EndVertical();

			layoutRect = EditorGUILayout.BeginVertical();
			// The layout rect's height is replaced by the grid height, 47 pixels per depth row
			// plus 40; depth 3 gives 181.
			layoutRect.height = assetView.depth * 47 + 40;
			if(DrawLayout(layoutRect))
			{
				// -1 means the pointer is outside the grid cells of this layer.
				int blockIndex = GetBlockIndexFromMousePosition(layoutRect);
				if(blockIndex > -1)
				{
					block = blocks[blockIndex];
					block.property.blockLoS 		= block.sideWest.blockLoS		= block.sideSouth.blockLoS	= block.sideNorth.blockLoS	= block.sideEast.blockLoS	= editLoS;
					block.property.blockMovement 	= block.sideWest.blockMovement	= block.sideSouth.blockMovement	= block.sideNorth.blockMovement	= block.sideEast.blockMovement	= editMovement;
					block.property.providesCover 	= block.sideWest.providesCover	= block.sideSouth.providesCover	= block.sideNorth.providesCover	= block.sideEast.providesCover	= editCover;

					// Mark scene as dirty
					EditorUtility.SetDirty(assetView);
				}
			}
			
			EditorGUILayout.EndVertical();

			for(int z = 0; z < assetView.depth; z++)
			{
				for(int x = 0; x < assetView.width; x++)
				{
					BlockView cBlock = blocks[assetView.GetBlockIndexFromPosition(x, z, blockLayer)];
					// Rows are drawn bottom-up: z 0 sits 50 pixels above the rect's bottom and
					// each later row 47 pixels higher, matching the flipped y in the mouse
					// lookups.
					GUI.DrawTexture(new Rect(layoutRect.x + x * 47 + 46, layoutRect.height + layoutRect.y - 50 - z * 47, 16, 16), cBlock.property.GetIconTexture());
				}
			}
			
			EditorGUILayout.EndHorizontal();

			layoutRect.x += 10;
			layoutRect.y += 20;
			layoutRect.width = 15;
			layoutRect.height -= 25;
			// The slider runs from the top layer at the top down to layer 0; its float value is
			// rounded before use, and a change hides every layer but the chosen one.
			float cValue = GUI.VerticalSlider(layoutRect, blockLayer, assetView.height - 1, 0);
			layoutRect.width = 150;
			layoutRect.height = 20;
			layoutRect.y -= 18;
			GUI.Label(layoutRect, "Layer : " + blockLayer);

			if(cValue != blockLayer)
			{
				blockLayer = Mathf.RoundToInt(cValue);

				// show selected block layer
				updateBlockLayer();
			}
		}

		/// <summary>
		/// Works like BlocksEditor, but a click writes the toggles to a single side, picked from
		/// where in the cell the pointer is.
		/// </summary>
		private void SidesEditor()
		{
			EditorGUILayout.HelpBox("Changing sides will overwrite the block.\nSet the blocks first, then sides!", MessageType.Info);
			EditorGUILayout.Space();

			EditorGUILayout.BeginHorizontal();

			// Drawing block button
			Rect layoutRect;
			PropertyView side;

			EditorGUILayout.BeginVertical(GUILayout.Width(25));
			EditorGUILayout.Space();
			editLoS = GUILayout.Toggle(editLoS, new GUIContent(EditorResources.tileIcon_L__, "Block Line Of Sight"), EditorResources.imageButtonStyle);
			editCover = GUILayout.Toggle(editCover, new GUIContent(EditorResources.tileIcon__C_, "Provides Cover"), EditorResources.imageButtonStyle);
			editMovement = GUILayout.Toggle(editMovement, new GUIContent(EditorResources.tileIcon___M, "Block "), EditorResources.imageButtonStyle);
			EditorGUILayout.EndVertical();

			layoutRect = EditorGUILayout.BeginVertical();
			layoutRect.height = assetView.depth * 47 + 40;
			int blockIndex, sideIndex; // 0 north, 1 east, 2 south, 3 west
			if(DrawLayout(layoutRect))
			{
				blockIndex = GetSideIndexFromMousePosition(layoutRect, out sideIndex);
				// Both must be valid: a click in a cell's centre or corners yields a block but no
				// side.
				if(blockIndex > -1 && sideIndex > -1)
				{
					if(sideIndex == 0)	side = blocks[blockIndex].sideNorth;
					else if(sideIndex == 1)	side = blocks[blockIndex].sideEast;
					else if(sideIndex == 2)	side = blocks[blockIndex].sideSouth;
					else				side = blocks[blockIndex].sideWest;

					side.blockLoS		= editLoS;
					side.blockMovement	= editMovement;
					side.providesCover	= editCover;
					// Mark scene as dirty
					EditorUtility.SetDirty(assetView);
				}
			}
			EditorGUILayout.EndVertical();

			int i = 0;
			// Offset of the selected layer's first block; i then walks z and x in the same order
			// the blocks were built.
			int tmpBlockLayer = blockLayer * assetView.width * assetView.depth;
			for(int z = 0; z < assetView.depth; z++)
			{
				for(int x = 0; x < assetView.width; x++)
				{
					BlockView block = blocks[i + tmpBlockLayer];

					float xPos = layoutRect.x + x * 47 + 45;
					// The four side icons sit around each cell's point: north above, south below,
					// east to the right, west to the left, since z grows upward on screen.
					float yPos = layoutRect.yMax - z * 47 - 50;

					GUI.DrawTexture(new Rect(xPos, yPos - 15, 16, 16), block.sideNorth.GetIconTexture());
					GUI.DrawTexture(new Rect(xPos, yPos + 16, 16, 16), block.sideSouth.GetIconTexture());
					GUI.DrawTexture(new Rect(xPos + 16, yPos, 16, 16), block.sideEast.GetIconTexture());
					GUI.DrawTexture(new Rect(xPos - 15, yPos, 16, 16), block.sideWest.GetIconTexture());
					i++;
				}
			}
			
			EditorGUILayout.EndHorizontal();

			layoutRect.x += 10;
			layoutRect.y += 20;
			layoutRect.width = 15;
			layoutRect.height -= 25;
			float cValue = GUI.VerticalSlider(layoutRect, blockLayer, assetView.height - 1, 0);
			layoutRect.width = 150;
			layoutRect.height = 20;
			layoutRect.y -= 18;
			GUI.Label(layoutRect, "Layer : " + blockLayer);
			
			if(cValue != blockLayer)
			{
				blockLayer = Mathf.RoundToInt(cValue);
				
				// show selected block layer
				updateBlockLayer();
			}
		}

		/// <summary>
		/// Draws the layout and returns whether the mouse is over it or not
		/// </summary>
		private bool DrawLayout(Rect layoutRect)
		{
			// Draw empty background
			for(int z = 0; z < assetView.depth; z++)
			{
				for(int x = 0; x < assetView.width; x++)
				{
					// Frames are 48 pixels wide on a 47-pixel pitch, so neighbouring frames
					// overlap by one pixel.
					GUI.DrawTexture(new Rect(layoutRect.x + x * 47 + 30, layoutRect.y + z * 47 + 20, 48, 48), EditorResources.tileFrame);
				}
			}
			
			// The empty box reserves the grid's height in the layout so that later controls are
			// placed below it.
			GUILayout.Box("", GUILayout.ExpandWidth(true), GUILayout.Height(layoutRect.height));
			GUILayout.Space(20);

			Event currentEvent = Event.current;
			// Both down and drag count, so holding the button while moving paints every cell
			// passed over.
			if(currentEvent.type == EventType.MouseDrag || currentEvent.type == EventType.MouseDown)
			{
				if(layoutRect.Contains(currentEvent.mousePosition))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Turns the pointer into a block index on the current layer, measuring y up from the
		/// rect's bottom so row 0 is at the bottom. With the rect at (0, 0), height 181 and the
		/// pointer at (100, 150): x = 68 gives column 1, y = 181 - 150 - 18 = 13 gives row 0, so
		/// the index is 1 + blockLayer * width * depth. Returns -1 left of or below the grid, or
		/// past width or depth.
		/// </summary>
		private int GetBlockIndexFromMousePosition(Rect layoutRect)
		{
			Event currentEvent = Event.current;

			float x = currentEvent.mousePosition.x - layoutRect.x - 32;
			float y = layoutRect.height - (currentEvent.mousePosition.y - layoutRect.y) - 18;
			
			if(x < 0 || y < 0) return -1;
			
			int blockX = Mathf.FloorToInt(x / 47);
			int blockY = Mathf.FloorToInt(y / 47);
			
			if(blockX >= assetView.width) return -1;
			if(blockY >= assetView.depth) return -1;
			
			return blockY * assetView.width + blockX + blockLayer * assetView.width * assetView.depth;
		}

		/// <summary>
		/// Same cell lookup as above, then classifies the point inside the 47-pixel cell by bands:
		/// the middle column (between 15 and 30) picks south near the bottom and north near the
		/// top, and the middle row picks west at the left and east at the right. Local (20, 40)
		/// gives north, 0. Centre and corners leave side at -1 while the block index is still
		/// returned.
		/// </summary>
		private int GetSideIndexFromMousePosition(Rect layoutRect, out int side)
		{
			Event currentEvent = Event.current;
			
			float x = currentEvent.mousePosition.x - layoutRect.x - 32;
			float y = layoutRect.height - (currentEvent.mousePosition.y - layoutRect.y) - 18;

			side = -1;

			if(x < 0 || y < 0) return -1;
			
			int blockX = Mathf.FloorToInt(x / 47);
			int blockY = Mathf.FloorToInt(y / 47);
			
			if(blockX >= assetView.width) return -1;
			if(blockY >= assetView.depth) return -1;

			// Truncating casts give the offset within the cell, from 0 to 46.
			int localX = (int)x - blockX * 47;
			int localY = (int)y - blockY * 47;

			// 0 north, 1 east, 2 south, 3 west
			if(localX > 15 && localX < 30)
			{
				if(localY < 15)	side = 2;
				else if(localY > 30)	side = 0;
			}
			
			if(localY > 15 && localY < 30)
			{
				if(localX < 15)	side = 3;
				else if(localX > 30)	side = 1;
			}

			return blockY * assetView.width + blockX + blockLayer * assetView.width * assetView.depth;
		}

		/// <summary>
		/// Activates only the blocks of the selected layer and hides the rest: with width 4 and
		/// depth 3, layer 2 keeps indices 24 to 35. It loops over size times height, which equals
		/// the array length when the grid was built with the current dimensions.
		/// </summary>
		private void updateBlockLayer()
		{
			int size = assetView.width * assetView.depth;
			int blockIndex = blockLayer * size;
			int blockIndexMax = blockIndex + size;
			int microBlockIndexMax = size * assetView.height;
			for(int i = 0; i < microBlockIndexMax; i++)
			{
				blocks[i].gameObject.SetActive(i >= blockIndex && i < blockIndexMax);
			}
		}

		private void showAllBlocks()
		{
			for(int i = 0; i < blocks.Length; i++)
			{
				blocks[i].gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Called on each inspector GUI pass; with no blocks it offers only Create Tiles, otherwise
		/// it shows the mode selector and the chosen mode's editor.
		/// </summary>
		public override void OnSceneInspectorGUI()
		{
			editorOpen = EditorGUILayout.Foldout(editorOpen, "Tile setup");
			
			
			if(editorOpen)
			{
				if(blocks == null || blocks.Length == 0)
				{
					// Create Tile button
					if(GUILayout.Button("Create Tiles"))
					{
						// Resets the stored size to 1, then Reconstruct rebuilds the grid from it.
						assetView.width = assetView.height = assetView.depth = 1;	
						// Reconstruct replaces this array with the rebuilt 1 by 1 by 1 grid.
						blocks = new BlockView[1];
						Reconstruct();
					}
					return;
				}

				// Enumeration buttons
				EditorGUILayout.BeginHorizontal();
				GUILayout.Space(100);

				int tmpIndex = GUILayout.SelectionGrid(currentEditTypeIndex, editType, editType.Length);
				EditorGUILayout.EndHorizontal();
				// Visibility changes only on a mode switch: Setup shows every layer, the other
				// modes only the selected one.
				if(tmpIndex != currentEditTypeIndex) // Then new editor
				{
					// change type
					currentEditTypeIndex = tmpIndex;

					// Change editor state
					if(currentEditTypeIndex == 0)
					{
						showAllBlocks();
					}
					else // Blocks, or sides, only show selected layer (layer is 0 not 1)
					{
						updateBlockLayer();
					}

				}
				if(currentEditTypeIndex == 0)
				{
					InitialSetupEditor();
				}
				else if(currentEditTypeIndex == 1)
				{
					BlocksEditor();
				}
				else if(currentEditTypeIndex == 2)
				{
					SidesEditor();
				}
			}

			EditorGUILayout.Space();

			// Shown whether or not the foldout is open.
			if(assetView.rotationSnapping == RotationSnaps.None && blocks != null && blocks.Length > 0)
			{
				EditorGUILayout.HelpBox("There is no rotation snapping and the asset contains tiles. This may cause undesired results!", MessageType.Warning);
			}
		}

		/// <summary>
		/// Removes the built '_Logic' object and with it every block object parented under it.
		/// </summary>
		public void Destroy()
		{
			if(logicTransform != null)
			{
				GameObject.DestroyImmediate(logicTransform.gameObject);
			}
		}
	}
}
