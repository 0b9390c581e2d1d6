/*
 * Custom inspector for PartStyleSetDefinition that keeps a list of data keys and a list of styles
 * in step. Each style's _dataValues array is kept parallel to the keys: adding, removing or
 * reordering a key makes the same change in every style, and a new style gets one value per key. A
 * nested texture list is built for each style and held in _textureLists by style index, which
 * DrawStyleElement relies on. Below the lists, a text field and button pass an id to
 * PartUtility.CreatePartTextureStyle.
 */
using System;
using System.Collections.Generic;
using ModApi.Craft.Parts.Styles.Editor;
using UnityEditor;
using UnityEditorInternal;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts.Styles
{
    [CustomEditor(typeof(PartStyleSetDefinition))]
    public class PartStyleSetDefinitionEditor : UnityEditor.Editor
    {
        private string _createNewTextureStyleId;
        private ReorderableList _dataKeys;
        /// <summary>
        /// Key index recorded on selection; OnDataKeyReordered uses it as the moved key's position
        /// before the drag.
        /// </summary>
        private int _dataKeysLastSelectedIndex;
        private ReorderableList _styles;
        private List<ReorderableList> _textureLists;

        public override void OnInspectorGUI()
        {
            // Update pulls the asset's current values before drawing, and ApplyModifiedProperties
            // writes edits back afterwards, including changes made inside the list callbacks.
            serializedObject.Update();
            _dataKeys.DoLayoutList();
            _styles.DoLayoutList();

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            DoLayoutCreateTextureStyle();

            serializedObject.ApplyModifiedProperties();
        }

        protected virtual void OnEnable()
        {
            // nameof gives the editor's field names, so the inspected class must serialize fields
            // named _dataKeys and _styles.
            var dataKeys = serializedObject.FindProperty(nameof(_dataKeys));
            _dataKeys = new ReorderableList(serializedObject, dataKeys, true, true, true, true);
            _dataKeys.drawElementCallback = DrawDataKeyElement;
            _dataKeys.drawHeaderCallback = DrawDataKeysHeader;

            _dataKeys.onAddCallback = OnDataKeyAdd;
            _dataKeys.onRemoveCallback = OnDataKeyRemoved;
            _dataKeys.onReorderCallback = OnDataKeyReordered;

            _dataKeys.onSelectCallback = OnDataKeySelected;

            var styles = serializedObject.FindProperty(nameof(_styles));
            _styles = new ReorderableList(serializedObject, styles, true, true, true, true);
            _styles.elementHeightCallback = StyleElementHeight;
            _styles.drawElementCallback = DrawStyleElement;
            _styles.drawHeaderCallback = DrawStylesHeader;
            _styles.onAddCallback = OnStyleAdd;
            _styles.onRemoveCallback = OnStyleRemoved;
            _styles.onSelectCallback = OnStyleSelected;

            _textureLists = new List<ReorderableList>();
            // Texture lists are built here and appended in OnStyleAdd, so at enable time their
            // count and order match the styles array.
            for (var i = 0; i < styles.arraySize; i++)
            {
                var styleProperty = styles.GetArrayElementAtIndex(i);
                _textureLists.Add(CreateTextureList(styleProperty.FindPropertyRelative("_textures")));
            }
        }

        private ReorderableList CreateTextureList(SerializedProperty property)
        {
            var list = new ReorderableList(serializedObject, property, true, true, true, true);
            list.drawHeaderCallback = (rect) => EditorGUI.LabelField(rect, "Textures Styles");
            // Labels each entry with the texture style's DisplayName, or its Id when the name is
            // blank; an empty slot or another object type is drawn without a label.
            list.drawElementCallback = (rect, index, isActive, isFocused) =>
            {
                var element = list.serializedProperty.GetArrayElementAtIndex(index);
                var style = element.objectReferenceValue as PartTextureStyleDefinition;
                if (style != null)
                {
                    var name = string.IsNullOrWhiteSpace(style.DisplayName) ? style.Id : style.DisplayName;
                    EditorGUI.PropertyField(rect, element, new GUIContent(name));
                }
                else
                {
                    EditorGUI.PropertyField(rect, element, GUIContent.none);
                }
            };
            return list;
        }

        private void DoLayoutCreateTextureStyle()
        {
            EditorGUILayout.LabelField("Create New Texture Style");

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            EditorGUILayout.LabelField("Style ID", GUILayout.Width(60));
            // The typed id persists in this field across repaints and is not cleared after the
            // button is pressed.
            _createNewTextureStyleId = EditorGUILayout.TextField(GUIContent.none, _createNewTextureStyleId, GUILayout.Width(120f));

            if (GUILayout.Button("Create Texture Style", GUILayout.Width(150f)))
            {
                PartUtility.CreatePartTextureStyle(_createNewTextureStyleId);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        private void DrawDataKeyElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var element = _dataKeys.serializedProperty.GetArrayElementAtIndex(index);
            EditorGUI.PropertyField(rect, element, GUIContent.none);
        }

        private void DrawDataKeysHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, "Data Keys");
        }

        private void DrawStyleElement(Rect rect, int index, bool isActive, bool isFocused)
        {
            var element = _styles.serializedProperty.GetArrayElementAtIndex(index);
            var id = element.FindPropertyRelative("_id");
            var name = element.FindPropertyRelative("_displayName");
            var data = element.FindPropertyRelative("_dataValues");

            // Layout: id and name take one line each, then a 6-pixel gap and one line per data
            // key, then another line plus 6 pixels before the texture list; StyleElementHeight
            // must reserve at least this space.
            var lineHeight = EditorGUIUtility.singleLineHeight;
            rect.height = lineHeight;
            EditorGUI.PropertyField(rect, id);

            rect.y += lineHeight;
            EditorGUI.PropertyField(rect, name);

            // Draw the data, if there are any, with custom labels
            var keys = _dataKeys.serializedProperty;
            if (keys.arraySize > 0)
            {
                rect.y += 6f;
                for (var i = 0; i < keys.arraySize; i++)
                {
                    rect.y += lineHeight;
                    // Use the data key as the label
                    EditorGUI.PropertyField(rect, data.GetArrayElementAtIndex(i), new GUIContent(keys.GetArrayElementAtIndex(i).stringValue));
                }
            }

            rect.y += lineHeight + 6f;
            _textureLists[index].DoList(rect);
        }

        private void DrawStylesHeader(Rect rect)
        {
            EditorGUI.LabelField(rect, "Styles");
        }

        private void OnDataKeyAdd(ReorderableList list)
        {
            var newIndex = list.serializedProperty.arraySize;
            // Growing a serialized array by one appends a copy of its last element, so the new key
            // and each style's new value start as copies of the previous last entries.
            list.serializedProperty.arraySize++;
            list.index = newIndex;

            // Add the data to each style too
            var styleArray = _styles.serializedProperty;
            for (var i = 0; i < styleArray.arraySize; i++)
            {
                var element = styleArray.GetArrayElementAtIndex(i);
                var data = element.FindPropertyRelative("_dataValues");

                data.arraySize++;
            }
        }

        private void OnDataKeyRemoved(ReorderableList list)
        {
            // Deleting the same index from every style's values keeps each values array aligned
            // with the keys.
            var index = list.index;
            list.serializedProperty.DeleteArrayElementAtIndex(index);

            // Remove the data from each style too
            var styleArray = _styles.serializedProperty;
            for (var i = 0; i < styleArray.arraySize; i++)
            {
                var element = styleArray.GetArrayElementAtIndex(i);
                var data = element.FindPropertyRelative("_dataValues");

                data.DeleteArrayElementAtIndex(index);
            }
        }

        private void OnDataKeyReordered(ReorderableList list)
        {
            // Moves each style's value from the key's position at selection to its new position.
            // For example, dragging key 0 below key 2 leaves list.index at 2 and moves every
            // style's value from 0 to 2. This relies on the key being selected before it is
            // dragged.
            var styleArray = _styles.serializedProperty;
            for (var i = 0; i < styleArray.arraySize; i++)
            {
                var element = styleArray.GetArrayElementAtIndex(i);
                var data = element.FindPropertyRelative("_dataValues");
                data.MoveArrayElement(_dataKeysLastSelectedIndex, list.index);
            }
        }

        private void OnDataKeySelected(ReorderableList list)
        {
            _dataKeysLastSelectedIndex = _dataKeys.index;
        }

        private void OnStyleAdd(ReorderableList list)
        {
            var newIndex = list.serializedProperty.arraySize;
            list.serializedProperty.arraySize++;
            list.index = newIndex;

            var element = list.serializedProperty.GetArrayElementAtIndex(newIndex);
            var data = element.FindPropertyRelative("_dataValues");
            // Sizing the values to the key count gives the data loop in DrawStyleElement one value
            // per key.
            data.arraySize = _dataKeys.serializedProperty.arraySize;

            var textures = element.FindPropertyRelative("_textures");
            // Appended at the end, which matches the new style's index in the styles array.
            _textureLists.Add(CreateTextureList(textures));
        }

        private void OnStyleRemoved(ReorderableList list)
        {
            var index = list.index;
            list.serializedProperty.DeleteArrayElementAtIndex(index);
            // Removes the last texture list so the number of texture lists stays equal to the
            // number of styles.
            _textureLists.RemoveAt(_textureLists.Count - 1);
        }

        private void OnStyleSelected(ReorderableList list)
        {
        }

        /// <summary>
        /// Adds two lines for id and name, the data block when keys exist, and the texture list,
        /// which reserves at least one row even when empty. For 2 keys and 3 textures, taking a
        /// line height of 18: 36 + (6 + 36) + 48 + (5 + 18) × 3 = 195.
        /// </summary>
        private float StyleElementHeight(int index)
        {
            var element = _styles.serializedProperty.GetArrayElementAtIndex(index);
            var textures = element.FindPropertyRelative("_textures");
            var height = 2 * EditorGUIUtility.singleLineHeight;
            if (_dataKeys.count > 0)
            {
                height += 6f + EditorGUIUtility.singleLineHeight * _dataKeys.count;
            }
            height += 48f + (5 + EditorGUIUtility.singleLineHeight) * System.Math.Max(1, textures.arraySize);

            return height;
        }
    }
}
