/*
 * Replaces the inspector for every Transform. If the object has an AssetView with position
 * snapping, it edits position as east/north tile units plus a rotation; otherwise it shows the
 * usual position, rotation and scale. At enable time, a Transform without its own AssetView but
 * under an initialized AssetView moves the selection to that parent view.
 */
using UnityEngine;
using UnityEditor;
using EvteLio.Tx.View;
using EvteLio.Tx.Helpers;

namespace EvteLio.Tx.LevelEditor
{
    //draws a custom transform that snaps if the object has an AssetView and snapping is activated
    [CustomEditor(typeof(Transform))]
    public class CustomTransformEditor : Editor
    {
        // Serialized property for position
        private SerializedProperty mPosition;

        // Serialized property for rotation
        private SerializedProperty mRotation;

        // Serialized property for scale
        private SerializedProperty mScale;

        /// <summary>
        /// Local x and z in tile units, rebuilt on each inspector pass; y is always 0 here.
        /// </summary>
        private Vector3 positionUnits;

        private AssetView assetView;

        // SerializedProperty instances are retrieved through the serializedObject
        // object.
        private void OnEnable()
        {
            // Caching property
            mPosition = serializedObject.FindProperty("m_LocalPosition");
            mRotation = serializedObject.FindProperty("m_LocalRotation");
            mScale = serializedObject.FindProperty("m_LocalScale");

            Transform t = target as Transform;
            // Only the AssetView on this same object switches on tile editing; a parent's view is
            // used only to redirect the selection.
            assetView = t.GetComponent<AssetView>();

            if (assetView == null)
            {
                AssetView parentView = TransformHelper.GetComponentInParent<AssetView>(t);
                if (parentView == null)
                {
                    return;
                }
                else
                {
                    if (parentView.assetInitialized)
                    {
                        // Children of a finished asset are not inspected; the selection jumps to
                        // the parent AssetView instead.
                        Selection.activeObject = parentView;
                        return;
                    }
                }
            }
        }

        public override void OnInspectorGUI()
        {
            serializedObject.Update();
            if (assetView == null)
            {
                NormalTransform();
            }
            else
            {

                if (assetView.positionSnapping == PositionSnaps.None)
                {
                    NormalTransform();
                    serializedObject.ApplyModifiedProperties();
                    return;
                }

                // Uses local position. Example with block size 2: x = 5 shows as 2.5, and in Floor
                // mode as 2.0, because Floor pivots sit at tile centres.
                positionUnits = mPosition.vector3Value;
                positionUnits.x = positionUnits.x / TXSetup.blockSize.x;
                positionUnits.z = positionUnits.z / TXSetup.blockSize.z;
                positionUnits.y = 0;
                
                if (assetView.positionSnapping == PositionSnaps.Floor)
                {
                    positionUnits.x -= 0.5f;
                    positionUnits.z -= 0.5f;
                }

                EditorGUILayout.BeginHorizontal();
                EditorGUILayout.PrefixLabel("Position (in tile units)");
                GUILayout.FlexibleSpace();
                GUILayout.Label("East");
                positionUnits.x = EditorGUILayout.FloatField(positionUnits.x, GUILayout.MinWidth(30));
                GUILayout.Label("North");
                positionUnits.z = EditorGUILayout.FloatField(positionUnits.z, GUILayout.MinWidth(30));
                EditorGUILayout.EndHorizontal();

                // In this mode, height and scale are not shown and keep their stored values.
                Vector3 euler = EditorGUILayout.Vector3Field("Rotation", mRotation.quaternionValue.eulerAngles);

                if (GUI.changed)
                {
                    // Writing back re-adds the Floor half offset, multiplies by the block size and
                    // keeps the stored height.
                    if (assetView.positionSnapping == PositionSnaps.Floor)
                    {
                        positionUnits.x += 0.5f;
                        positionUnits.z += 0.5f;
                    }
                    // Reverses the display mapping: 2.0 in Floor mode becomes 2.5, times block
                    // size 2 gives 5.
                    Vector3 position = Vector3.Scale(positionUnits, TXSetup.blockSize);
                    position.y = mPosition.vector3Value.y;
                    mPosition.vector3Value = position;

                    if (assetView.rotationSnapping == RotationSnaps.RightAngles)
                    {
                        // Rounds only the yaw, leaving x and z rotation as typed.
                        euler.y = Mathf.Round(euler.y / 90) * 90;
                    }

                    mRotation.quaternionValue = Quaternion.Euler(euler);
                }
            }

            serializedObject.ApplyModifiedProperties();
        }

        private void NormalTransform()
        {
            // Resets indentation so the fields are not indented by earlier GUI state.
            EditorGUI.indentLevel = 0;
            EditorGUILayout.PropertyField(mPosition, new GUIContent("Position"));

            Vector3 euler = EditorGUILayout.Vector3Field("Rotation", mRotation.quaternionValue.eulerAngles);

            EditorGUILayout.PropertyField(mScale, new GUIContent("Scale"));

            if (GUI.changed)
            {
                // The rotation is shown as Euler angles, so it is written back as a quaternion;
                // any change in the pass triggers the write.
                mRotation.quaternionValue = Quaternion.Euler(euler);
            }
        }        
    }
}
