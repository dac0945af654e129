/*
 * Inspector for LightAsset that edits the Light it references through a SerializedObject. It shows
 * type, color, intensity and range, and adds the spot angle only for spot lights.
 */
using EvteLio.Tx.View;
using UnityEditor;
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
    [CustomEditor(typeof(LightAsset))]
    public class LightEditor : AssetViewEditor
    {
        SerializedObject light;
        SerializedProperty color;
        SerializedProperty intensity;
        SerializedProperty range;
        SerializedProperty spotAngle;
        SerializedProperty lightType;

        LightAsset lightAsset;

        protected override void OnEnable()
        {
            base.OnEnable();
            lightAsset = target as LightAsset;

            // The m_ names are the Light component's serialized field names, so edits go through
            // the serialized copy instead of the component's C# properties.
            light = new SerializedObject(lightAsset.LightReference);
            color = light.FindProperty("m_Color");
            intensity = light.FindProperty("m_Intensity");
            range = light.FindProperty("m_Range");
            spotAngle = light.FindProperty("m_SpotAngle");
            lightType = light.FindProperty("m_Type");
        }

        protected override void OnSceneInspectorGUI()
        {
            base.OnSceneInspectorGUI();
            // Update pulls the current values before drawing, and ApplyModifiedProperties writes
            // the edits back. The spot check reads the live component, so a type change shows up
            // once it has been applied.
            light.Update();
            
            EditorGUILayout.PropertyField(lightType);
            EditorGUILayout.PropertyField(color);
            EditorGUILayout.PropertyField(intensity);
            EditorGUILayout.PropertyField(range);
            
            if (lightAsset.LightReference.type == LightType.Spot)
            {
                EditorGUILayout.PropertyField(spotAngle);
            }

            light.ApplyModifiedProperties();

        }
    }
}
