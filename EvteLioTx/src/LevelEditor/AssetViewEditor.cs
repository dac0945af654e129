/*
 * Custom inspector and scene-view tool for AssetView components and their subclasses. OnEnable
 * resizes the tile list to height × width × depth. For any target other than a prefab asset with
 * no prefab parent, it also builds the tile sub-editor, caches the serialized properties and snaps
 * the object to the block grid. The inspector picks a project or scene layout from the prefab
 * connection. The scene layout shows read-only asset info, or, in the WorkbenchScene level, the
 * snapping settings and tile setup until "Close Asset Setup" writes the object back into its
 * prefab. In the scene view, ctrl-click clones the prefab at the mouse hit, and a drag previews
 * the snapped placement on the _Logic child, then snaps the asset on release.
 */
using EvteLio.Tx.View;
using UnityEngine;
using UnityEditor;
using EvteLio.Tx.Helpers;

namespace EvteLio.Tx.LevelEditor
{
    [CustomEditor(typeof(AssetView), true)]
    public class AssetViewEditor : Editor
    {
        /// <summary>
        /// Serialized flag that "Close Asset Setup" sets; OnDisable reads it to decide whether to
        /// tear down the sub-editor.
        /// </summary>
        protected SerializedProperty assetInitialized;
        /// <summary>
        /// Serialized snapping modes; DrawBasicSettings edits them, and SnapToGrid reads
        /// rotationSnapping's enum index.
        /// </summary>
        protected SerializedProperty positionSnapping;
        protected SerializedProperty rotationSnapping;
        /// <summary>
        /// Looked up even for prefab assets, because AssetInfoGUI draws it on every asset info
        /// view.
        /// </summary>
        protected SerializedProperty entityID;
        /// <summary>
        /// The inspected component, cast from target in OnEnable.
        /// </summary>
        protected AssetView assetView;
        /// <summary>
        /// Null for prefab assets until the logicContainer getter creates it on demand.
        /// </summary>
        protected TileSetupSubEditor tileSetupEditor;
        /// <summary>
        /// The LevelSetup singleton, cached at enable time; its levelName decides whether editing
        /// is allowed (only in "WorkbenchScene").
        /// </summary>
        LevelSetup levelSetup;
        /// <summary>
        /// Backing field for the logicContainer property.
        /// </summary>
        Transform _logicContainer;
        /// <summary>
        /// Set by any MouseDrag event reaching OnSceneGUI and cleared on the next MouseUp, which
        /// triggers the final snap.
        /// </summary>
        private bool isDragging = false;

        protected virtual void OnEnable()
        {            
            // Everything below dereferences assetView, so the target must be an AssetView.
            assetView = target as AssetView;
            levelSetup = LevelSetup.instance;
            //making sure tiledata list is the exact size of the one used in the editor
            int diff = (assetView.height * assetView.width * assetView.depth) - assetView.tileData.Count;

            while (diff > 0)
            {
                assetView.tileData.Add(new BlockData());
                diff -= 1;
            }

            while (diff < 0)
            {
                assetView.tileData.RemoveAt(assetView.tileData.Count - 1);
                diff += 1;
            }

            // The asset info shows entityID for prefab assets too.
            entityID = serializedObject.FindProperty("entityID");

            // A prefab asset in the project (no parent, but a prefab object) keeps only the
            // resized tile list and skips sub-editor setup, the other property lookups and snapping.
            if (PrefabUtility.GetPrefabParent(assetView) == null && PrefabUtility.GetPrefabObject(assetView) != null)
                return;

            // Created before the property lookups and before SnapToGrid, whose logicContainer
            // getter reuses or rebuilds through this sub-editor.
            tileSetupEditor = new TileSetupSubEditor(assetView, serializedObject);

            assetInitialized = serializedObject.FindProperty("_assetInitialized");            
            positionSnapping = serializedObject.FindProperty("positionSnapping");
            rotationSnapping = serializedObject.FindProperty("rotationSnapping");

            // Snaps on every enable, so selecting an asset realigns it with the grid.
            SnapToGrid();
        }


        protected virtual void OnDisable()
        {
            // tileSetupEditor is checked first: on the prefab-asset path OnEnable leaves it unset
            // and never looks up assetInitialized.
            if (tileSetupEditor != null && assetInitialized.boolValue)
            {
                tileSetupEditor.Destroy();
            }
        }

        #region [ GET DATA ]

        /// <summary>
        /// Lazily finds the child named "_Logic". If the child is missing, it builds or rebuilds
        /// the tile sub-editor and searches again, so the result can still be null if nothing was
        /// created.
        /// </summary>
        private Transform logicContainer
        {
            get
            {
                // Unity's overloaded null test also treats a destroyed object as null, so a _Logic
                // child removed by "Close Asset Setup" is searched for again here.
                if (_logicContainer == null)
                {
                    _logicContainer = assetView.transform.Find("_Logic");
                    if (_logicContainer == null)
                    {
                        if (tileSetupEditor == null)
                        {
                            tileSetupEditor = new TileSetupSubEditor(assetView, serializedObject);
                        }
                        else
                        {
                            tileSetupEditor.Reconstruct();
                        }
                        _logicContainer = assetView.transform.Find("_Logic");
                    }
                }


                return _logicContainer;
            }
        }

        #endregion [ GET DATA ]

        /// <summary>
        /// Static, so the foldout state is shared by every AssetViewEditor instance and survives
        /// reselection.
        /// </summary>
        static bool showBasicSettings = true;

        private void DrawBasicSettings()
        {
            showBasicSettings = EditorGUILayout.Foldout(showBasicSettings, "Basic settings");

            if (showBasicSettings)
            {
                EditorGUILayout.PropertyField(positionSnapping, new GUIContent("Snap position"));
                EditorGUILayout.PropertyField(rotationSnapping, new GUIContent("Snap rotation"));

                // GUI.changed covers any control drawn earlier in this pass, including the
                // foldout, so toggling the foldout also re-snaps.
                if (GUI.changed)
                {
                    // Applied first, so the snap reads the new modes from the component.
                    serializedObject.ApplyModifiedProperties();
                    SnapToGrid();
                }
            }

            EditorGUILayout.Space();
        }

        /// <summary>
        /// Aligns the asset to the block grid according to its snapping modes. In Round mode the
        /// pivot and _Logic sit on a grid point. In Floor mode the pivot moves to the tile centre
        /// and _Logic is offset back to the tile corner. With no position mode, only the rotation
        /// is written.
        /// </summary>
        protected void SnapToGrid()
        {
            // Resets the logic child's local rotation so earlier previews from OnSceneGUI do not
            // carry into this snap.
            logicContainer.transform.localRotation = Quaternion.identity;

            Vector3 position = assetView.transform.position;
            if (assetView.positionSnapping == PositionSnaps.Round)
            {
                // Example with block size 2: x = 3.4 gives 3.4 / 2 = 1.7, which rounds to 2, so x
                // becomes 4.
                position.x = Mathf.Round(assetView.transform.position.x / TXSetup.blockSize.x) * TXSetup.blockSize.x;
                position.z = Mathf.Round(assetView.transform.position.z / TXSetup.blockSize.z) * TXSetup.blockSize.z;
                position.y = Mathf.Round(assetView.transform.position.y / TXSetup.blockSize.y) * TXSetup.blockSize.y;
            }
            else if (assetView.positionSnapping == PositionSnaps.Floor)
            {
                // Floor keeps the tile the pivot is in: x = 3.4 with block size 2 gives floor(1.7)
                // = 1, so x becomes 2. Height is still rounded, as in Round mode.
                position.x = Mathf.Floor(assetView.transform.position.x / TXSetup.blockSize.x) * TXSetup.blockSize.x;
                position.z = Mathf.Floor(assetView.transform.position.z / TXSetup.blockSize.z) * TXSetup.blockSize.z;
                position.y = Mathf.Round(assetView.transform.position.y / TXSetup.blockSize.y) * TXSetup.blockSize.y;
            }

            Vector3 rotation = assetView.transform.eulerAngles;
            if (assetView.rotationSnapping == RotationSnaps.RightAngles)
            {
                // eulerAngles.y lies in [0, 360), so 350 rounds to 360, which is the same facing
                // as 0.
                rotation.y = Mathf.Round(rotation.y / 90) * 90;
            }

            if (assetView.positionSnapping == PositionSnaps.Floor)
            {
                // Quarter-turn index of the yaw. When rotation snapping is off, a yaw of 315 or
                // more gives 4 and, like 0, no shift.
                int angle = Mathf.RoundToInt(rotation.y / 90);
                if (angle == 1)
                {
                    // Moves the floored tile corner to the corner that becomes the local origin
                    // after the turn, so the footprint stays on the same tile for every quarter
                    // turn.
                    position.z += TXSetup.blockSize.z;
                }
                else if (angle == 2)
                {
                    position.x += TXSetup.blockSize.x;
                    position.z += TXSetup.blockSize.z;
                }
                else if (angle == 3)
                {
                    position.x += TXSetup.blockSize.x;
                }
            }

            assetView.transform.rotation = Quaternion.Euler(rotation);

            if (assetView.positionSnapping == PositionSnaps.Round)
            {
                logicContainer.transform.localPosition = Vector3.zero;
                assetView.transform.position = position;
            }
            else if (assetView.positionSnapping == PositionSnaps.Floor)
            {
                assetView.transform.position = position;
                // Moves the pivot half a block along the rotated local x and z axes to the tile
                // centre. Example, unscaled root with block size 1: corner (3,0,5) at yaw 0
                // becomes (3.5,0,5.5). At yaw 90 the corner is shifted to (3,0,6), the local
                // (0.5,0,0.5) maps to (0.5,0,-0.5), and the centre is again (3.5,0,5.5).
                assetView.transform.position = assetView.transform.TransformPoint(new Vector3(TXSetup.blockSizeHalf.x, 0, TXSetup.blockSizeHalf.z));
                // Offsets the logic child back by half a block, so it still sits on the tile
                // corner while the parent pivots at the centre.
                logicContainer.transform.localPosition = new Vector3(-TXSetup.blockSizeHalf.x, 0, -TXSetup.blockSizeHalf.z);
            }


            // Reads the serialized enum index, not the component field. When it is 0, the logic
            // child's world yaw is set to the asset's yaw rounded to a right angle.
            if (rotationSnapping.enumValueIndex == 0)
            {
                float y = Mathf.Round(assetView.transform.eulerAngles.y / 90) * 90;
                logicContainer.eulerAngles = new Vector3(0, y, 0);
            }

        }

        #region [ GUI ]

        void AssetInfoGUI()
        {
            // Draws the next three fields read-only; enabling is restored right after.
            GUI.enabled = false;
            EditorGUILayout.TextField("Prefab ID", assetView.prefabID);
            EditorGUILayout.TextField("Position snap", assetView.positionSnapping.ToString());
            EditorGUILayout.TextField("Rotation snap", assetView.rotationSnapping.ToString());
            GUI.enabled = true;

            // Outside the WorkbenchScene level, or with no LevelSetup, only the entity ID (when a
            // LevelSetup exists) and help text are shown, and the method returns before the
            // blocking button.
            if (levelSetup == null || levelSetup.levelName != "WorkbenchScene")
            {
                if (levelSetup != null && levelSetup.levelName != "WorkbenchScene")
                {
                    EditorGUILayout.PropertyField(entityID, new GUIContent("Unique Entity ID"));
                }
                #region [Additional help bubble description]
                EditorGUILayout.HelpBox("Hold down [ctrl] to position a clone at the mouse position. Additionally holding [shift] will rotate the new object in a random y angle.", MessageType.Info);
                #endregion

                #region [Additional help bubble description]
                EditorGUILayout.HelpBox("Blocking can only be modified in the designated WorkbenchScene scene!", MessageType.Warning);
                #endregion

                return;
            }

            // Clears both flags on the component directly, so the next inspector pass shows the
            // setup UI again through OnSceneInspectorGUI.
            if (GUILayout.Button("Edit Blocking"))
            {
                assetView.assetInitialized = false;
                assetView.geometryLocked = false;
            }

            serializedObject.ApplyModifiedProperties();
        }

        #endregion [ GUI ]

        //Copy asset in the scene
        private void DuplicateCurrent(Event current)
        {
            // Needs a collider under the mouse; if the ray hits nothing, no clone is made and the
            // event is left unused.
            Ray ray = HandleUtility.GUIPointToWorldRay(current.mousePosition);

            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // Clones from the prefab this scene object is connected to, so the copy stays a
                // prefab instance.
                Object parentObject = PrefabUtility.GetPrefabParent(assetView.gameObject);
                GameObject go = PrefabUtility.InstantiatePrefab(parentObject) as GameObject;
                go.transform.position = hit.point;
                if (current.shift)
                {
                    Vector3 rot = assetView.transform.eulerAngles;
                    // Keeps the source's x and z tilt and randomises only the yaw.
                    rot.y = Random.Range(0f, 360f);
                    go.transform.rotation = Quaternion.Euler(rot);
                }
                else
                {
                    go.transform.rotation = assetView.transform.rotation;
                }
                // Selecting the clone and consuming the event stops the scene view from also
                // handling the click as a normal selection.
                Selection.activeObject = go;
                current.Use();
            }
        }

        //draw the inspector
        public override void OnInspectorGUI()
        {
            serializedObject.Update();
            // Objects with no prefab parent get the project layout, unless the public editor flag
            // forces the scene layout.
            if (PrefabUtility.GetPrefabParent(assetView) == null && !TXSetup.isPublicEditor)
                OnProjectInspectorGUI();
            else
                OnSceneInspectorGUI();
            serializedObject.ApplyModifiedProperties();
        }

        protected virtual void OnSceneGUI()
        {
            Event current = Event.current;

            // Ctrl-click clones; the click is consumed only when the raycast hits.
            if (current.type == EventType.MouseDown && current.control)
            {
                DuplicateCurrent(current);
            }

            //snap to grid when dragging an asset in the scene view
            if (current.type == EventType.MouseDrag)
            {
                isDragging = true;
            }
            else if (current.type == EventType.MouseUp && isDragging)
            {
                isDragging = false;
                // The real snap runs once on release; during the drag only the logic child is
                // moved.
                SnapToGrid();
            }

            if (isDragging)
            {
                // Repeats SnapToGrid's position rules for the preview, but any mode other than
                // Round is treated as Floor here, and the yaw is always rounded to a right angle.
                Vector3 position = assetView.transform.position;
                if (assetView.positionSnapping == PositionSnaps.Round)
                {
                    position.x = Mathf.Round(assetView.transform.position.x / TXSetup.blockSize.x) * TXSetup.blockSize.x;
                    position.z = Mathf.Round(assetView.transform.position.z / TXSetup.blockSize.z) * TXSetup.blockSize.z;
                    position.y = Mathf.Round(assetView.transform.position.y / TXSetup.blockSize.y) * TXSetup.blockSize.y;
                }
                else
                {
                    position.x = Mathf.Floor(assetView.transform.position.x / TXSetup.blockSize.x) * TXSetup.blockSize.x;
                    position.z = Mathf.Floor(assetView.transform.position.z / TXSetup.blockSize.z) * TXSetup.blockSize.z;
                    position.y = Mathf.Round(assetView.transform.position.y / TXSetup.blockSize.y) * TXSetup.blockSize.y;
                }

                Vector3 rotation = assetView.transform.eulerAngles;
                rotation.y = Mathf.Round(rotation.y / 90) * 90;

                if (assetView.positionSnapping != PositionSnaps.Round)
                {
                    int angle = Mathf.RoundToInt(rotation.y / 90);

                    if (angle == 1)
                    {
                        position.z += TXSetup.blockSize.z;
                    }
                    else if (angle == 2)
                    {
                        position.x += TXSetup.blockSize.x;
                        position.z += TXSetup.blockSize.z;
                    }
                    else if (angle == 3)
                    {
                        position.x += TXSetup.blockSize.x;
                    }
                }

                // Moves only the logic child in world space, so the preview does not change the
                // asset's transform until release.
                logicContainer.transform.position = position;
                logicContainer.transform.rotation = Quaternion.Euler(rotation);
                // Round mode draws the axis arrows at the grid point itself.
                if (assetView.positionSnapping == PositionSnaps.Round)
                {
                    Handles.color = Color.blue;
                    Handles.ArrowCap(0, position, Quaternion.Euler(rotation), 0.3f);
                    Handles.color = Color.green;
                    Handles.ArrowCap(1, position, Quaternion.Euler(rotation + new Vector3(0, 90, 0)), 0.3f);
                    Handles.color = Color.red;
                    Handles.ArrowCap(1, position, Quaternion.LookRotation(Vector3.up), 0.3f);
                }

                // Tile centre: half a block along the logic child's rotated x and z axes from its
                // origin.
                position = logicContainer.transform.TransformPoint(new Vector3(TXSetup.blockSizeHalf.x, 0, TXSetup.blockSizeHalf.z));
                Handles.RectangleCap(0, position, Quaternion.LookRotation(Vector3.up), TXSetup.blockSizeHalf.x);

                // Other modes draw the arrows at the tile centre instead of the corner.
                if (assetView.positionSnapping != PositionSnaps.Round)
                {
                    Handles.color = Color.blue;
                    Handles.ArrowCap(0, position, Quaternion.Euler(rotation), 0.3f);
                    Handles.color = Color.green;
                    Handles.ArrowCap(1, position, Quaternion.Euler(rotation + new Vector3(0, 90, 0)), 0.3f);
                    Handles.color = Color.red;
                    Handles.ArrowCap(1, position, Quaternion.LookRotation(Vector3.up), 0.3f);
                }
            }
        }

        protected virtual void OnProjectInspectorGUI()
        {


            // Initialized assets show read-only info; otherwise only a warning is shown.
            if (assetView.assetInitialized)
            {
                //show asset info
                AssetInfoGUI();
            }
            else
            {
                //tell the user it's not setup yet
                EditorGUILayout.HelpBox("This asset is not yet setup. Move asset to scene and finish the setup!", MessageType.Warning);
            }
        }

        protected virtual void OnSceneInspectorGUI()
        {
            if (assetView.assetInitialized)
            {
                //show asset info
                AssetInfoGUI();
            }
            else
            {
                // Setup can be finished only in the WorkbenchScene level; elsewhere only help
                // boxes are shown.
                if (levelSetup == null || levelSetup.levelName != "WorkbenchScene")
                {
                    #region [Additional help bubble description]
                    EditorGUILayout.HelpBox("Hold down [ctrl] to position a clone at the mouse position. Additionally holding [shift] will rotate the new object in a random y angle.", MessageType.Info);
                    #endregion

                    #region [Additional help bubble description]
                    EditorGUILayout.HelpBox("AssetView setting can only be modified in the designated WorkbenchScene scene!", MessageType.Warning);
                    #endregion

                    return;
                }
                Color oldColor = GUI.color;
                // Tints only the close button; the else branch puts the old colour back before
                // drawing the settings.
                GUI.color = Color.yellow;
                if (GUILayout.Button("Close Asset Setup (apply prefab)", GUILayout.Height(50)))
                {
                    assetView.geometryLocked = true;
                    // Set through the serialized property so that ApplyModifiedProperties below
                    // writes it to the component before the prefab is replaced.
                    assetInitialized.boolValue = true;

                    // Searched for directly rather than through the logicContainer property, whose
                    // getter would rebuild a missing child.
                    Transform logicContainer = assetView.transform.Find("_Logic");

                    if (logicContainer != null)
                    {
                        // Removes the _Logic helper before ReplacePrefab, so it is not written
                        // into the prefab.
                        DestroyImmediate(logicContainer.gameObject);
                    }

                    serializedObject.ApplyModifiedProperties();


                    // Writes the scene object over its prefab parent and keeps the instance
                    // connected.
                    PrefabUtility.ReplacePrefab(assetView.gameObject, PrefabUtility.GetPrefabParent(assetView.gameObject), ReplacePrefabOptions.ConnectToPrefab);
                    // Re-runs setup to refresh the cached sub-editor and properties after the
                    // prefab write; geometryLocked is then set again.
                    OnEnable();

                    assetView.geometryLocked = true;
                    // Returns before the trailing ApplyModifiedProperties, since the apply already
                    // ran above.
                    return;
                }
                else
                {
                    GUI.color = oldColor;
                    DrawBasicSettings();
                    tileSetupEditor.OnSceneInspectorGUI();
                }
            }

            serializedObject.ApplyModifiedProperties();
        }
    }
}
