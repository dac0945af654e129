/*
 * Shared IMGUI helpers for the level editor windows and inspectors: a popup shaped like a label,
 * foldout editors for serialized arrays, and GUI styles that are built on first access and cached
 * in static fields.
 */
using UnityEngine;
using UnityEditor;
using System;

namespace EvteLio.Tx.LevelEditor
{
    public static class EditorHelper
    {
        /// <summary>
        /// Draws the label styled as a mini button and lays a popup with the Label style over the
        /// same rect, so a click on the label opens the list. Because the current index passed in
        /// is -1, it returns the chosen index, or -1 when nothing was picked.
        /// </summary>
        public static int DropDown(GUIContent label, string[] list)
        {
            GUILayout.Label(label, EditorStyles.miniButton);
            var splitLayoutArea = GUILayoutUtility.GetLastRect();
            return EditorGUI.Popup(splitLayoutArea, -1, list, "Label");
        }

        /// <summary>
        /// The foldout state is passed by value, so the caller must store the returned bool, which
        /// is the new state; when it is collapsed nothing else is drawn. The Size field writes
        /// straight to arraySize, so lowering it removes the trailing elements.
        /// </summary>
        public static bool ArrayEditor(SerializedProperty arrayProperty, string label, bool foldout)
        {
            foldout = EditorGUILayout.Foldout(foldout, label);
            if (!foldout)
            {
                return false;
            }
            EditorGUI.indentLevel++;
            EditorGUILayout.BeginVertical();

            arrayProperty.arraySize = EditorGUILayout.IntField("Size", arrayProperty.arraySize);
            for (int i = 0; i < arrayProperty.arraySize; i++)
            {
                EditorGUILayout.PropertyField(arrayProperty.GetArrayElementAtIndex(i));
            }
            EditorGUILayout.EndVertical();
            EditorGUI.indentLevel--;

            return true;
        }

        /// <summary>
        /// Each element gets its own foldout whose state lives in that element's isExpanded flag.
        /// itemRenderer is called only for expanded elements, one indent level deeper.
        /// </summary>
        public static bool ArrayEditor(SerializedProperty arrayProperty, string label, bool foldout, Action<SerializedProperty> itemRenderer)
        {
            foldout = EditorGUILayout.Foldout(foldout, label);
            if (!foldout)
            {
                return false;
            }
            EditorGUI.indentLevel++;
            EditorGUILayout.BeginVertical();

            arrayProperty.arraySize = EditorGUILayout.IntField("Size", arrayProperty.arraySize);
            for (int i = 0; i < arrayProperty.arraySize; i++)
            {
                arrayProperty.GetArrayElementAtIndex(i).isExpanded = EditorGUILayout.Foldout(arrayProperty.GetArrayElementAtIndex(i).isExpanded, "Element " + i);
                EditorGUI.indentLevel++;
                if (arrayProperty.GetArrayElementAtIndex(i).isExpanded)
                {
                    itemRenderer(arrayProperty.GetArrayElementAtIndex(i));
                }
                EditorGUI.indentLevel--;
            }
            EditorGUILayout.EndVertical();
            EditorGUI.indentLevel--;

            return true;
        }

        #region styles

        static GUIStyle _scrollBox;
        /// <summary>
        /// Help box look with 5 pixels of padding on each side and no margin.
        /// </summary>
        public static GUIStyle scrollBox
        {
            get
            {
                if (_scrollBox == null)
                {
                    _scrollBox = new GUIStyle("helpbox");
                    _scrollBox.padding = new RectOffset(5, 5, 5, 5);
                    _scrollBox.margin = new RectOffset(0, 0, 0, 0);
                }

                return _scrollBox;
            }
        }

        static GUIStyle _title;

        /// <summary>
        /// Built on the editor's OL Title style, with a fixed height of 20.
        /// </summary>
        public static GUIStyle titleStyle
        {
            get
            {
                if (_title == null)
                {
                    _title = new GUIStyle("OL Title");
                    _title.padding = new RectOffset(5, 2, 5, 2);
                    _title.margin = new RectOffset(0, 0, 0, 0);
                    _title.stretchHeight = true;
                    _title.fixedHeight = 20;
                }

                return _title;
            }
        }

        static GUIStyle _unselectedItemStyle;

        public static GUIStyle unselectedItemStyle
        {
            get
            {
                if (_unselectedItemStyle == null)
                {
                    _unselectedItemStyle = new GUIStyle(GUI.skin.label);
                }

                return _unselectedItemStyle;
            }
        }

        static GUIStyle _selectedItemStyle;
        /// <summary>
        /// Copies the unselected label style and adds the box background, with a 3, 3, 2, 2 border
        /// so the background's edges are kept unstretched.
        /// </summary>
        public static GUIStyle selectedItemStyle
        {
            get
            {
                if (_selectedItemStyle == null)
                {
                    _selectedItemStyle = new GUIStyle(unselectedItemStyle);
                    _selectedItemStyle.normal.background = GUI.skin.box.normal.background;
                    _selectedItemStyle.border = new RectOffset(3, 3, 2, 2);

                }

                return _selectedItemStyle;
            }
        }

        #endregion
    }
}
