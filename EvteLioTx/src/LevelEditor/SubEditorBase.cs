/*
 * Abstract base for editor helpers that share the owning editor's AssetView and SerializedObject.
 * It has empty virtual hooks for the scene view, the project inspector and the scene inspector.
 */
using UnityEditor;
using EvteLio.Tx.View;

namespace EvteLio.Tx.LevelEditor
{

    public abstract class SubEditorBase
    {
        protected AssetView assetView;
        /// <summary>
        /// The same SerializedObject instance as the owning editor's, so changes here are applied
        /// by that editor's ApplyModifiedProperties.
        /// </summary>
        protected SerializedObject serializedObject;

        public SubEditorBase(AssetView assetView, SerializedObject serializedObject)
        {
            this.assetView = assetView;
            this.serializedObject = serializedObject;
        }

        /// <summary>
        /// Empty by default, so subclasses override only the hooks they use.
        /// </summary>
        public virtual void OnSceneGUI()
        {
        }

        public virtual void OnProjectInspectorGUI()
        {
        }

        public virtual void OnSceneInspectorGUI()
        {
        }

    }

}
