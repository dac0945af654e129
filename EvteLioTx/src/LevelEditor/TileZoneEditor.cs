/*
 * Inspector for TileZone that shows its width and depth as whole numbers mirroring the transform's
 * local x and z scale.
 */
using UnityEditor;
using EvteLio.Tx.View;
using UnityEngine;

namespace EvteLio.Tx.LevelEditor
{
    [CustomEditor(typeof(TileZone))]
    public class TileZoneEditor : AssetViewEditor
    {
        TileZone tileZone;
        int sizeW;
        int sizeD;
        protected override void OnEnable()
        {
            base.OnEnable();
            
            tileZone = target as TileZone;

            // The fields are rounded copies of the scale. An axis is rewritten only when its field
            // differs from the rounded current scale, so an untouched x scale of 2.6 stays 2.6.
            sizeW = Mathf.RoundToInt(tileZone.transform.localScale.x);
            sizeD = Mathf.RoundToInt(tileZone.transform.localScale.z);
        }

        protected override void OnSceneInspectorGUI()
        {
            base.OnSceneInspectorGUI();

            sizeW = EditorGUILayout.IntField("Width", sizeW);
            sizeD = EditorGUILayout.IntField("Depth", sizeD);

            var vec = tileZone.transform.localScale;

            // Changed values below 1 are clamped to 1, so typing 0 sets the scale to 1; the y
            // scale is never changed.
            if (sizeW != Mathf.RoundToInt(tileZone.transform.localScale.x))
            {
                if (sizeW < 1)
                {
                    sizeW = 1;
                }
                vec.x = sizeW;
            }
            if (sizeD != Mathf.RoundToInt(tileZone.transform.localScale.z))
            {
                if (sizeD < 1)
                {
                    sizeD = 1;
                }
                vec.z = sizeD;
            }

            tileZone.transform.localScale = vec;

        }

    }
}
