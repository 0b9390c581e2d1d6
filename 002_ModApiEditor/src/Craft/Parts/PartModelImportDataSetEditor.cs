/*
 * A custom inspector for the data set. The default field list is framed by two identical Save
 * Changes buttons that call Apply, and an Add Model button below the list appends an empty entry.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    [CustomEditor(typeof(PartModelImportDataSet))]
    public class PartModelImportDataSetEditor : UnityEditor.Editor
    {
        public override void OnInspectorGUI()
        {
            PartModelImportDataSet dataSet = target as PartModelImportDataSet;
            if (dataSet == null)
            {
                return;
            }

            if(GUILayout.Button("Save Changes"))
            {
                dataSet.Apply();
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            base.OnInspectorGUI();

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if(GUILayout.Button("Add Model"))
            {
                if(dataSet.Models == null)
                {
                    dataSet.Models = new List<PartModelImportData>();
                }
                // Recording the object before the list changes lets Undo remove the added entry.
                Undo.RecordObject(dataSet, "Add Model");
                dataSet.Models.Add(new PartModelImportData());
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if (GUILayout.Button("Save Changes"))
            {
                dataSet.Apply();
            }

            serializedObject.ApplyModifiedProperties();
        }

        protected virtual void OnEnable()
        {

        }
    }
}
