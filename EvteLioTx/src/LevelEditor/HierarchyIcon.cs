/*
 * Flags AssetView prefabs and scene objects that are not initialized with an exclamation icon in
 * the project and hierarchy windows. The static constructor subscribes both row callbacks when the
 * editor loads.
 */
using UnityEditor;
using UnityEngine;
using EvteLio.Tx.View;
using EvteLio.Tx.Helpers;

namespace EvteLio.Tx.LevelEditor
{
    // Draws a warning icon next to assets in the hierarchy and project views that are not yet set up
    [InitializeOnLoad]
    public static class HierarchyIcon
    {
        /// <summary>
        /// Icon width and height in pixels.
        /// </summary>
        private const float _iconSize = 16.0f;
        
        static HierarchyIcon()
        {
            EditorApplication.hierarchyWindowItemOnGUI += OnHierarchyWindowItemOnGUI;
            EditorApplication.projectWindowItemOnGUI += OnProjectWindowItemOnGUI;
        }

        private static void OnProjectWindowItemOnGUI(string guid, Rect selectionRect)
        {
            // Resolves the row's GUID to its main asset; rows whose main asset is not a GameObject
            // draw nothing.
            GameObject selectedAsset = AssetDatabase.LoadMainAssetAtPath(AssetDatabase.GUIDToAssetPath(guid)) as GameObject;

            if (selectedAsset == null)
            {
                return;
            }

            AssetView assetView = selectedAsset.GetComponent<AssetView>();

            if (assetView == null)
            {
                return;
            }
            
            if (!assetView.assetInitialized)
            {
                // Right-aligned and vertically centred. Example: a row with xMax 300 and centre y
                // 40 gets a 16×16 box at (284, 32).
                GUI.Box(new Rect(selectionRect.xMax - _iconSize, selectionRect.center.y - (_iconSize / 2), _iconSize, _iconSize), EditorResources.exclamationIcon, GUIStyle.none);
            }

        }

        private static void OnHierarchyWindowItemOnGUI(int instanceID, Rect selectionRect)
        {
            // Rows whose instance ID does not resolve to a GameObject draw nothing.
            GameObject selectedAsset = EditorUtility.InstanceIDToObject(instanceID) as GameObject;

            if (selectedAsset == null)
            {
                return;
            }

            AssetView assetView = selectedAsset.GetComponent<AssetView>();

            if (assetView == null)
            {
                return;
            }

            if (!assetView.assetInitialized)
            {
                GUI.Box(new Rect(selectionRect.xMax - _iconSize, selectionRect.center.y - (_iconSize / 2), _iconSize, _iconSize), EditorResources.exclamationIcon, GUIStyle.none);
            }

        }
    }
}
