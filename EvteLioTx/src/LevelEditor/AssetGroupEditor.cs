/*
 * Inspector for AssetGroup that marks the group as selected while it is inspected, so
 * AssetGroup.Update enforces the lock only then. It also turns the lock toggle into a snapshot of
 * the current transform. OnInspectorGUI spots a toggle change by comparing the serialized value
 * with the component's own field. Apply then writes the snapshot into the serialized properties
 * before they are applied.
 */
using EvteLio.Tx.View;
using UnityEditor;
using EvteLio.Tx.Helpers;
using UnityEngine;


namespace EvteLio.Tx.LevelEditor {
	[CustomEditor(typeof(AssetGroup))]
	public class AssetGroupEditor : Editor
	{

		private AssetGroup assetGroup;
		private SerializedProperty lockTransform;
		private SerializedProperty originalPosition;
		private SerializedProperty originalRotation;
		private SerializedProperty originalScale;
		private SerializedProperty selected;

		void OnEnable() {
			assetGroup = this.target as AssetGroup;
			lockTransform = serializedObject.FindProperty("lockTransform");
			originalPosition = serializedObject.FindProperty("originalPosition");
			originalRotation = serializedObject.FindProperty("originalRotation");
			originalScale = serializedObject.FindProperty("originalScale");
			selected = serializedObject.FindProperty("selected");

			selected.boolValue = true;
			serializedObject.ApplyModifiedProperties();
		}

		void OnDisable() {
			if (assetGroup != null) {
				assetGroup.selected = false;
			}
		}

		void Apply() {
			if (lockTransform.boolValue) {
				//Lock position
				originalPosition.vector3Value = assetGroup.transform.position;
				originalRotation.quaternionValue = assetGroup.transform.rotation;
				originalScale.vector3Value = assetGroup.transform.localScale;
				assetGroup.transform.hideFlags = HideFlags.NotEditable;
			} else {
				assetGroup.transform.hideFlags = HideFlags.None;
			}
		}

		/// <summary>
		/// Draws the editor GUI
		/// </summary>
		public override void OnInspectorGUI() {
			serializedObject.Update();
			EditorGUILayout.PropertyField(lockTransform);
			if (assetGroup.transform.position != Vector3.zero) {
				EditorGUILayout.HelpBox("The group is not positioned at 0,0,0!", MessageType.Warning);
			}
			if (assetGroup.transform.rotation != Quaternion.identity) {
				EditorGUILayout.HelpBox("The group is not rotated at 0,0,0!", MessageType.Warning);
			}
			if (assetGroup.transform.localScale != Vector3.one) {
				EditorGUILayout.HelpBox("The group is not scaled to 1,1,1!", MessageType.Warning);
			}
			// The serialized value differs from the component only on the frame the toggle was
			// edited, because ApplyModifiedProperties below has not yet copied it across. Apply
			// must run before that call so the captured transform is saved along with the toggle.
			if (lockTransform.boolValue != assetGroup.lockTransform) {
				Apply();
			}
			
			serializedObject.ApplyModifiedProperties();
			
		}
	}
}
