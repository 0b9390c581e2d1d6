using UnityEngine;
using UnityEditor;

namespace ModApi.Editor.Craft.Parts
{
	[CustomPropertyDrawer(typeof(PartMeshImportData))]
	public class PartMeshImportDataDrawer : PropertyDrawer
	{
		public override float GetPropertyHeight(SerializedProperty property, GUIContent label)
	    {
	        // Collider rows show foldout and collider toggle (2 lines); otherwise foldout, toggle,
	        // subpart ID and one line per submesh, e.g. 4 submeshes give 7 lines. This must match
	        // the rows OnGUI draws.
	        int lineCount = property.FindPropertyRelative("_isCollider").boolValue ? 2 : 3 + property.FindPropertyRelative("_submeshMap").arraySize;
			return property.isExpanded ? EditorGUIUtility.singleLineHeight * lineCount : EditorGUIUtility.singleLineHeight;
	    }
	    public override void OnGUI(Rect position, SerializedProperty property, GUIContent label) 
		{
			float singleLineHeight  = EditorGUIUtility.singleLineHeight;
			Rect rect               = new Rect(position.x, position.y, position.width, singleLineHeight);
			// Clicking the label toggles the foldout as well as the arrow.
			property.isExpanded     = EditorGUI.Foldout(rect, property.isExpanded, label, true);

			if (!property.isExpanded) return;

			using (new EditorGUI.IndentLevelScope(EditorGUI.indentLevel))
			{
				rect.y += singleLineHeight;
				SerializedProperty isColliderProperty   = property.FindPropertyRelative("_isCollider");
				GUIContent labelGui                     = EditorGUI.BeginProperty(rect, new GUIContent(isColliderProperty.displayName, isColliderProperty.tooltip), isColliderProperty);
				EditorGUI.PropertyField(rect, isColliderProperty, labelGui); 
				EditorGUI.EndProperty();

				// Colliders have no subpart or material mapping, matching the 2-line height.
				if (isColliderProperty.boolValue) return;
				
				rect.y += singleLineHeight;
				SerializedProperty subpartIdProperty    = property.FindPropertyRelative("_subpartId");
				labelGui                                = EditorGUI.BeginProperty(rect, new GUIContent(subpartIdProperty.displayName, subpartIdProperty.tooltip), subpartIdProperty);
				EditorGUI.PropertyField(rect, subpartIdProperty, labelGui); 
				EditorGUI.EndProperty();

				SerializedProperty submeshMapProperty = property.FindPropertyRelative("_submeshMap");
				for (int i = 0; i < submeshMapProperty.arraySize; i++)
				{
					SerializedProperty submeshLayerProperty = submeshMapProperty.GetArrayElementAtIndex(i);

					rect.y += singleLineHeight;
					// Submesh rows are labelled by index so each row matches the mesh's submesh
					// order.
					labelGui = EditorGUI.BeginProperty(rect, new GUIContent($"Submesh {i}", submeshLayerProperty.tooltip), submeshLayerProperty);
					EditorGUI.PropertyField(rect, submeshLayerProperty, labelGui); 
					EditorGUI.EndProperty();
				}
			}
		}
	}
}
