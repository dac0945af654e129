/*
 * Shows the GameObjects of a loaded asset bundle that carry an AssetView as a foldable tree in an
 * editor window, and lets them be dragged into the Scene view as new instances. LoadAssets builds
 * the static rootItems tree once from each object's prefabID path. OnGUI draws the tree, selects a
 * node on a left click and starts a drag from a node that holds an object. While that drag is over
 * a scene, sceneGUI moves a preview copy along the y = 0 plane, keeps it on drop and destroys it
 * if the drag leaves. Disabling the window unloads the bundle and drops the tree.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using System.Reflection;
using EvteLio.Tx.View;

namespace EvteLio.Tx.LevelEditor
{
    public class AssetsPanel : EditorWindow
    {
        /// <summary>
        /// Shared by every panel instance and kept until OnDisable, so later loads reuse the same
        /// tree while it is non-null. Null means nothing is loaded, and OnGUI then shows the load
        /// button instead of the tree.
        /// </summary>
        static List<TreeItem> rootItems = null;

        /// <summary>
        /// The prefab being dragged from this panel. It is set when a drag starts and cleared on
        /// drop or when sceneGUI sees a drag that does not carry it.
        /// </summary>
        GameObject draggedObj;
        /// <summary>
        /// Scene copy of draggedObj that follows the mouse during the drag. It is created on the
        /// first drag event in the scene and destroyed if the drag exits without a drop.
        /// </summary>
        GameObject instanced;
        Vector2 scrollPosition = Vector2.zero;
        /// <summary>
        /// Node whose selected flag is raised, which is what makes TreeItem.OnGUI draw it with the
        /// highlighted style.
        /// </summary>
        TreeItem selectedItem = null;

        [MenuItem("TXEditor/Open Assets Panel")]
        public static void Init()
        {
            // Get existing open window or if none, make a new one:
            Assembly assembly = typeof(UnityEditor.EditorWindow).Assembly;
            // The Project browser type is looked up by name through reflection and passed to
            // GetWindow as the window to dock next to.
            System.Type type = assembly.GetType("UnityEditor.ProjectBrowser");
            var window = GetWindow<AssetsPanel>(type);
            window.title = "Assets Panel";
            window.LoadAssets();
        }

        void OnEnable()
        {
            // register for scene to draw preview
            SceneView.onSceneGUIDelegate += sceneGUI;
        }
        void OnDisable()
        {
            // deregister for scene to draw preview
            SceneView.onSceneGUIDelegate -= sceneGUI;

            // Unload(true) also destroys objects loaded from the bundle, so the tree that refers
            // to them is dropped too and the next open rebuilds it.
            if (AssetsTool.assetBundle != null)
            {
                AssetsTool.assetBundle.Unload(true);
            }
            rootItems = null;
        }

        /// <summary>
        /// Builds the tree from the bundle. Each GameObject with an AssetView becomes a leaf placed
        /// by its slash-separated prefabID and labelled with the object's name rather than the last
        /// path segment. Every other object is skipped.
        /// </summary>
        void LoadAssets()
        {
            TXSetup.isPublicEditor = true;
            // rootItems is static, so a later call while the window is open reuses the tree.
            // isPublicEditor is still set before this return.
            if (rootItems!=null)
            {
                return;
            }
            var ourAssets = AssetsTool.ReloadAssetBundle();
            // Without a bundle the tree stays unbuilt, and OnGUI offers to load it again.
            if (ourAssets == null)
            {
                return;
            }

            // The bundle length is only a capacity hint, since rootItems ends up holding just the
            // top-level nodes.
            rootItems = new List<TreeItem>(ourAssets.Length);
            foreach (var obj in ourAssets)
            {
                var assetGameObject = obj as GameObject;
                
                if (assetGameObject == null) continue;
                var data = assetGameObject.GetComponent<AssetView>();
                if (data == null) continue;
                
                var item = this.CreateItemByPath(data.prefabID);
                item.Label = assetGameObject.name;
                item.ObjectReference = assetGameObject;
            }
        }


        /// <summary>
        /// Runs for each Scene view event while the window is enabled, and does nothing unless a
        /// drag started by this panel is in progress.
        /// </summary>
        void sceneGUI(SceneView sc)
        {
            if (draggedObj == null) return;
            // A drag that does not carry draggedObj was started elsewhere, after the panel's own
            // drag ended without a drop.
            if (System.Array.IndexOf(DragAndDrop.objectReferences, draggedObj) < 0)
            {
                draggedObj = null;
                return;
            }

            if (Event.current.type == EventType.DragUpdated || Event.current.type == EventType.DragPerform)
            {
                if (instanced == null)
                {
                    instanced = Instantiate(draggedObj) as GameObject;
                    instanced.name = draggedObj.name;
                }

                DragAndDrop.visualMode = DragAndDropVisualMode.Copy;
                // GUI mouse y grows downward while screen y grows upward, so y is flipped before
                // the ray is cast through the scene camera.
                Ray ray = Camera.current.ScreenPointToRay(new Vector3(Event.current.mousePosition.x, Screen.height - Event.current.mousePosition.y, 0));

                // Only a downward ray meets the y = 0 plane in front of the camera; otherwise the
                // preview keeps its last position. Example: an origin y of 10 and a direction y of
                // -0.5 give dist 20, so the point lies 20 units along the ray at y 0, and pos.y =
                // 0 removes rounding drift.
                if (ray.direction.y < 0)
                {
                    float dist = -ray.origin.y / ray.direction.y ;
                    Vector3 pos = ray.origin + dist * ray.direction;
                    pos.y = 0;

                    instanced.transform.position = pos;
                }

                // On drop the preview becomes the placed object, and clearing instanced keeps the
                // DragExited branch below from destroying it.
                if (Event.current.type == EventType.DragPerform)
                {
                    DragAndDrop.AcceptDrag();
                    Selection.activeGameObject = instanced;
                    draggedObj = null;
                    instanced = null;
                }

                Event.current.Use(); // Set it as used ...
            }


            // The drag left without a drop, so the preview copy is removed and nothing stays in
            // the scene.
            if (Event.current.type == EventType.DragExited && instanced != null)
            {
                DestroyImmediate(instanced);
                instanced = null;
            }
        }

        /// <summary>
        /// Draws the tree, then handles left clicks for selection and mouse drags for dragging,
        /// both hit-tested against the scroll view's rect.
        /// </summary>
        void OnGUI()
        {
            GUILayout.Label("Loaded assets", EditorHelper.titleStyle);

            if (rootItems == null)
            {
                EditorGUILayout.HelpBox("The asset bundle is not loaded!", MessageType.Warning);
                if (GUILayout.Button("Load AssetBundle!"))
                {
                    LoadAssets();
                    ShowNotification(new GUIContent("Remember to reload the scene for the loaded assets to show!"));
                }
                return;
            }

            scrollPosition = EditorGUILayout.BeginScrollView(scrollPosition);

            foreach (var rootItem in rootItems)
            {
                rootItem.OnGUI();
            }

            EditorGUILayout.EndScrollView();

            

            // After EndScrollView the last rect is the scroll view itself. Its y, together with
            // the scroll offset, turns the mouse position into the tree's content coordinates in
            // GetItemAtPos.
            var rect = GUILayoutUtility.GetLastRect();

            // The old highlight is cleared first. A click on empty space then leaves nothing
            // highlighted, while selectedItem still refers to the old node.
            if (Event.current.button == 0 && Event.current.type == EventType.MouseDown)
            {
                bool wantsRepaint = false;
                if (this.selectedItem != null)
                {
                    this.selectedItem.selected = false;
                    wantsRepaint = true;
                }

                var item = GetItemAtPos(rect.y);

                // Clicking the item that is already selected returns early, with its highlight
                // set again after the flag was cleared above.
                if (selectedItem == item)
                {
                    if (item != null) item.selected = true;
                    return;
                }

                if (item != null)
                {
                    this.selectedItem = item;
                    item.selected = true;
                    wantsRepaint = true;
                }

                if (wantsRepaint)
                {
                    Repaint();
                }

            }

            // Drag & Drop
            if (Event.current.type == EventType.MouseDrag)
            {
                // A drag over a node that holds an object starts a Unity drag of that object; a
                // drag over a folder node or empty space does nothing.
                var item = GetItemAtPos(rect.y);
                
                if (item == null)
                {
                    return;
                }

                if (item.ObjectReference == null)
                {
                    return;
                }
                
                DragAndDrop.PrepareStartDrag();
                // Only the object is offered, with no asset paths. instanced is reset so sceneGUI
                // builds a fresh preview on the first drag event.
                DragAndDrop.paths = null;
                draggedObj = item.ObjectReference as GameObject;
                DragAndDrop.objectReferences = new GameObject[] { draggedObj };
                instanced = null;
                DragAndDrop.StartDrag(item.Label);

                Event.current.Use();
                
            }
        }


        /// <summary>
        /// Converts the mouse position into content coordinates and returns the first root whose
        /// subtree reports a hit, or null. Example: a scroll view top at 30, a mouse y of 100 and a
        /// scroll of 50 give point.y 120.
        /// </summary>
        TreeItem GetItemAtPos(float offsetY)
        {
            TreeItem item = null;

            var point = Event.current.mousePosition;
            point.y = point.y - offsetY + this.scrollPosition.y;

            foreach (var rootItem in rootItems)
            {
                item = rootItem.GetItemAtPoint(point);

                if (item == null)
                {
                    continue;
                }

                break;
            }
            return item;
        }

        /// <summary>
        /// Handles one path segment at root level. A path without a slash adds a new unlabelled
        /// root leaf; otherwise the first segment is matched case-insensitively against root
        /// labels, added if missing, and the rest is passed to CreateChild. Example:
        /// Walls/Stone/Arch reuses or adds the root Walls, then Stone under it, then adds a new
        /// leaf that the caller labels; a second asset with the same path gets its own leaf.
        /// </summary>
        TreeItem CreateItemByPath(string path)
        {
            TreeItem item = new TreeItem();
            int pos = path.IndexOf('/');

            // last item
            if (pos < 0)
            {
                rootItems.Add(item);
                return item;
            }

            var sub = path.Substring(0, pos);

            path = path.Substring(pos + 1);

            foreach (var root in rootItems)
            {
                if (root.Label.ToLower() == sub.ToLower())
                {
                    return root.CreateChild(path);
                }
            }
            
            item.Label = sub;

            rootItems.Add(item);

            return item.CreateChild(path);

        }

    }

    /// <summary>
    /// One node of the panel's tree. Folder nodes take their label from a path segment and hold
    /// children, while leaves hold the bundle object.
    /// </summary>
    public class TreeItem
    {


        public TreeItem()
        {
            this.Children = new List<TreeItem>();
            this.Open = false;
        }
        public string Label { get; set; }
        public bool Open { get; set; }
        public List<TreeItem> Children { get; protected set; }

        public Object ObjectReference { get; set; }

        /// <summary>
        /// Area of the node's last drawn layout block, recorded in OnGUI and read by
        /// GetItemAtPoint.
        /// </summary>
        public Rect rect;

        public bool selected = false;

        /// <summary>
        /// Draws a foldout only for nodes with children, and 15 pixels of space otherwise so that
        /// labels line up; the selected flag chooses the label style.
        /// </summary>
        public void OnGUI()
        {
            EditorGUILayout.BeginHorizontal();

            if (selected)
            {
                if (this.Children.Count > 0)
                    this.Open = GUILayout.Toggle(this.Open, "", EditorStyles.foldout, GUILayout.Width(10), GUILayout.Height(15));
                else
                    GUILayout.Space(15);
                
                EditorGUILayout.LabelField(this.Label, EditorHelper.selectedItemStyle);
            }
            else
            {
                if (this.Children.Count > 0)
                    this.Open = GUILayout.Toggle(this.Open, "", EditorStyles.foldout, GUILayout.Width(10), GUILayout.Height(15));
                else
                    GUILayout.Space(15);

                EditorGUILayout.LabelField(this.Label, EditorHelper.unselectedItemStyle);
            }
            
                       
            EditorGUILayout.EndHorizontal();

            // Children are drawn indented by 15 pixels inside a nested horizontal and vertical
            // group.
            if (this.Open)
            {
                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(15);
                EditorGUILayout.BeginVertical();
                foreach (var child in this.Children)
                {
                    child.OnGUI();
                }
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
            }

            // When the node is open, the last rect is the children's group; otherwise it is the
            // node's own row.
            rect = GUILayoutUtility.GetLastRect();
        }

        /// <summary>
        /// Closed nodes test their own stored rect. Open nodes search only their children, depth
        /// first, and return null when none match.
        /// </summary>
        public TreeItem GetItemAtPoint(Vector2 point)
        {

            if (this.Open)
            {
                foreach (var child in this.Children)
                {
                    var item = child.GetItemAtPoint(point);
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
            else
            {
                if (rect.Contains(point))
                {
                    return this;
                }

                return null;
            }

            return null;
        }



        /// <summary>
        /// Performs the same walk as CreateItemByPath one level down. An empty path, as after a
        /// trailing slash, returns this node itself, so LoadAssets then sets its label and object
        /// on that folder node.
        /// </summary>
        public TreeItem CreateChild(string path)
        {
            if (path == "")
            {
                return this;
            }
            
            TreeItem item = new TreeItem();

            int pos = path.IndexOf('/');

            // last item
            if (pos < 0)
            {
                this.Children.Add(item);
                return item;
            }

            var sub = path.Substring(0, pos);

            path = path.Substring(pos + 1);
            
            foreach (var root in this.Children)
            {
                if (root.Label.ToLower() == sub.ToLower())
                {
                    return root.CreateChild(path);
                }
            }

            item.Label = sub;

            this.Children.Add(item);

            return item.CreateChild(path);

        }


    }
}
