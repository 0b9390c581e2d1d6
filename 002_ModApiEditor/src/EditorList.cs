/*
 * Draws a serialized array or list in the inspector, with an optional header, size field, element
 * labels and edit buttons chosen by EditorListOption flags. Show checks the property, draws the
 * foldout header and size when asked, and passes the elements to ShowElements. ShowElements lays
 * out each row and, depending on the flags, adds either the move/duplicate/delete group or only a
 * delete button plus a shared add button. All edits go through SerializedProperty calls, so they
 * act on the serialized object and not on a field directly.
 */
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor
{
    public static class EditorList
    {
        /// <summary>
        /// Button contents and widths are built once and shared by every call, since IMGUI redraws
        /// the list on each GUI event.
        /// </summary>
        private static GUIContent _addButtonContent = new GUIContent("+", "add element");
        private static GUILayoutOption _addButtonWidth = GUILayout.Width(60.0f);
        private static GUIContent _deleteButtonContent = new GUIContent("-", "delete");
        private static GUIContent _duplicateButtonContent = new GUIContent("+", "duplicate");
        private static GUILayoutOption _miniButtonWidth = GUILayout.Width(20.0f);
        private static GUIContent _moveButtonContent = new GUIContent("↴", "move down");

        public static void Show(SerializedProperty list, EditorListOption options = EditorListOption.Default)
        {
            if (!list.isArray)
            {
                EditorGUILayout.HelpBox(list.name + " is neither an array nor a list!", MessageType.Error);
                return;
            }

            // Options are tested as bit flags, so several can be combined in one call.
            bool showListLabel = (options & EditorListOption.ListLabel) != 0;
            bool showListSize = (options & EditorListOption.ListSize) != 0;

            if (showListLabel)
            {
                EditorGUILayout.PropertyField(list);
                // Elements are indented under the header only while the label is shown; the
                // matching decrement at the end keeps the indent level balanced for the fields
                // that follow.
                EditorGUI.indentLevel += 1;
            }

            // Without a label there is no foldout, so the elements always show; with one, they
            // show only while it is expanded.
            if (!showListLabel || list.isExpanded)
            {
                var sizeProperty = list.FindPropertyRelative("Array.size");

                if (showListSize)
                {
                    EditorGUILayout.PropertyField(sizeProperty);
                }

                // With several objects selected whose lists differ in length there is no single
                // element count to draw, so only a notice is shown.
                if (sizeProperty.hasMultipleDifferentValues)
                {
                    EditorGUILayout.HelpBox("Not showing lists with different sizes.", MessageType.Info);
                }
                else
                {
                    ShowElements(list, options);
                }
            }

            if (showListLabel)
            {
                EditorGUI.indentLevel -= 1;
            }
        }

        /// <summary>
        /// Grows the array or list through the SerializedProperty, so any element type, undo and
        /// every selected object are served. A length of 3 becomes 4: Unity gives slot 3 a copy
        /// of slot 2 (a default element when the list was empty).
        /// </summary>
        private static void ShowAddButton(SerializedProperty list)
        {
            if (GUILayout.Button(_addButtonContent, EditorStyles.miniButton, _addButtonWidth))
            {
                list.arraySize += 1;
            }
        }

        private static void ShowButtons(SerializedProperty list, int index)
        {
            if (GUILayout.Button(_moveButtonContent, EditorStyles.miniButtonLeft, _miniButtonWidth))
            {
                // Swaps this element with the next one.
                list.MoveArrayElement(index, index + 1);
            }

            if (GUILayout.Button(_duplicateButtonContent, EditorStyles.miniButtonMid, _miniButtonWidth))
            {
                // Inserting at an index copies the element already there, so the duplicate lands
                // right after it. For example, three items with index 1 become four, with items 1
                // and 2 equal.
                list.InsertArrayElementAtIndex(index);
            }

            if (GUILayout.Button(_deleteButtonContent, EditorStyles.miniButtonRight, _miniButtonWidth))
            {
                int oldSize = list.arraySize;
                list.DeleteArrayElementAtIndex(index);
                // For object-reference elements Unity's first delete only clears the slot to null
                // and keeps the size, so a second delete is needed to remove the slot.
                if (list.arraySize == oldSize)
                {
                    list.DeleteArrayElementAtIndex(index);
                }
            }
        }

        private static void ShowDeleteButton(SerializedProperty list, int index)
        {
            if (GUILayout.Button(_deleteButtonContent, EditorStyles.miniButton, _miniButtonWidth))
            {
                int oldSize = list.arraySize;
                list.DeleteArrayElementAtIndex(index);
                if (list.arraySize == oldSize)
                {
                    // Same two-step delete as in ShowButtons.
                    list.DeleteArrayElementAtIndex(index);
                }
            }
        }

        private static void ShowElements(SerializedProperty list, EditorListOption options)
        {
            bool showElementLabels = (options & EditorListOption.ElementLabels) != 0;
            bool showButtons = (options & EditorListOption.Buttons) != 0;
            bool showAddDeleteButtonsOnly = (options & EditorListOption.AddDeleteButtonsOnly) != 0;

            // arraySize is re-read on each pass, so a delete or duplicate made by a row's buttons
            // changes how many rows this loop draws.
            for (int i = 0; i < list.arraySize; ++i)
            {
                // This group keeps the element field and its buttons on one line; it is closed
                // only in the branches below that drew buttons, which are exactly the cases that
                // opened it.
                if (showButtons || showAddDeleteButtonsOnly)
                {
                    EditorGUILayout.BeginHorizontal();
                }

                if (showElementLabels)
                {
                    EditorGUILayout.PropertyField(list.GetArrayElementAtIndex(i));
                }
                else
                {
                    EditorGUILayout.PropertyField(list.GetArrayElementAtIndex(i), GUIContent.none);
                }

                if (showButtons)
                {
                    ShowButtons(list, i);
                    EditorGUILayout.EndHorizontal();
                }
                else if (showAddDeleteButtonsOnly)
                {
                    ShowDeleteButton(list, i);
                    EditorGUILayout.EndHorizontal();
                }
            }

            if (showAddDeleteButtonsOnly)
            {
                EditorGUILayout.Separator();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                ShowAddButton(list);
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
            else if (showButtons && list.arraySize == 0)
            {
                // With the full button set each row has its own duplicate button, but an empty
                // list has no rows, so this button is the only way to add the first element.
                if (GUILayout.Button(_addButtonContent, EditorStyles.miniButton))
                {
                    list.arraySize += 1;
                }
            }
        }
    }
}
