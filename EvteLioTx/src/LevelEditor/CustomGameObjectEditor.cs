/*
 * Replaces the inspector header of every GameObject with a row for active state, name and static
 * flag, plus a row for tag and layer, and draws no other GameObject fields. Objects with an
 * AssetView get only a hint; other prefab instances also get Select, Revert and Apply buttons for
 * their prefab.
 */
using UnityEngine;
using UnityEditor;
using EvteLio.Tx.View;

namespace EvteLio.Tx.LevelEditor
{
	[CustomEditor(typeof(GameObject))]
	public class CustomGameObjectEditor : Editor 
	{
        AssetView assetView;
        GameObject gameObject;

        /// <summary>
        /// The AssetView is looked up once, when the editor is enabled, so the header follows the
        /// object as it was at that point.
        /// </summary>
        private void OnEnable()
        {
            gameObject = target as GameObject;
            assetView = gameObject.GetComponent<AssetView>();
        }

        protected override void OnHeaderGUI()
        {
            serializedObject.Update();

            EditorGUILayout.BeginVertical(EditorStyles.inspectorDefaultMargins);

            DefaultEditor();

            if (assetView != null)
            {
                EditorGUILayout.HelpBox("To apply AssetView objects open the asset for editing and close it again.", MessageType.None);
                EditorGUILayout.EndVertical();
                return;
            }
            // Null when the object is not a prefab instance, in which case no prefab row is drawn.
            Object p = PrefabUtility.GetPrefabParent(base.target);
            if (p != null)
            {
                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.LabelField("Prefab", GUILayout.Width(45));
                if (GUILayout.Button("Select"))
                {
                    Selection.activeObject = p;
                }
                if (GUILayout.Button("Revert"))
                {
                    PrefabUtility.RevertPrefabInstance(gameObject);
                }
                if (GUILayout.Button("Apply"))
                {
                    PrefabUtility.ReplacePrefab(gameObject, p);
                }
                EditorGUILayout.EndHorizontal();
            }
            EditorGUILayout.EndVertical();
        }

        public override void OnInspectorGUI()
        {
            // do nothing
        }

        private void DefaultEditor()
        {
            EditorGUILayout.BeginHorizontal();
            // Active, name and static are written only when the field's value differs, while tag
            // and layer are assigned on every GUI pass.
            bool active = EditorGUILayout.Toggle(gameObject.activeSelf, GUILayout.Width(20));
            if (active != gameObject.activeSelf)
                gameObject.SetActive(active);

            string name = EditorGUILayout.TextField(gameObject.name, GUILayout.ExpandWidth(true));
            if (name != gameObject.name)
                gameObject.name = name;

            bool isStatic = EditorGUILayout.ToggleLeft("Static", gameObject.isStatic, GUILayout.Width(65));
            if (isStatic != gameObject.isStatic)
                gameObject.isStatic = isStatic;
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.LabelField("Tag", GUILayout.Width(30));
            gameObject.tag = EditorGUILayout.TagField(gameObject.tag);

            EditorGUILayout.LabelField("Layer", GUILayout.Width(35));
            gameObject.layer = EditorGUILayout.LayerField(gameObject.layer);
            EditorGUILayout.EndHorizontal();
        }
	}
}
