/*
 * Inspector for PartEditorScriptBase and its subclasses that draws serialized fields in an order
 * and layout set by UnityInspectorPartAttribute. OnEnable walks the visible serialized properties
 * once. Properties before the first path starting with "Data" become entries with negative default
 * orders. Each direct child of that Data property becomes an entry using the attribute on its
 * field, or a default one if it has none. The list is then sorted by Order, and OnInspectorGUI
 * draws each entry with its spacing, optional bold header and label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dorteria.ModTools.Editor;
using ModApi.Craft.Parts;
using ModApi.Craft.Parts.Editor;
using ModApi.Craft.Parts.Editor.Attributes;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
	/// <summary>
	/// An editor for the <see cref="ModApi.Craft.Parts.Editor.PartEditorScriptBase"/> class.
	/// </summary>
	[CustomEditor(typeof(ModApi.Craft.Parts.Editor.PartEditorScriptBase), true)]
	public class PartEditorScriptBaseEditor : UnityEditor.Editor
	{

		/// <summary>
		/// An entry for an inspector field.
		/// </summary>
		private class InspectorEntry
		{
			public InspectorEntry(SerializedProperty property, UnityInspectorPartAttribute attribute)
			{
				// Copied because the entry is built from the shared iterator, which keeps moving
				// after this call.
				Property = property.Copy();
				Attribute = attribute;
			}

			public UnityInspectorPartAttribute Attribute { get; }

			public SerializedProperty Property { get; }
		}

		private List<InspectorEntry> _entries;

		public override void OnInspectorGUI()
		{
			var part = target as PartEditorScriptBase;
			if (part == null)
			{
				return;
			}

			// For part-type scripts, nothing is drawn when the object sits under a parent that
			// lacks a PartDefinition; an object with no parent is still drawn.
			if (part is PartEditorScriptBase<PartType>)
			{
				// Only show this editor if the parent Transform, when present, has the part definition component.
				var xform = part.transform.parent;
				if (xform != null && xform.GetComponent<PartDefinition>() == null)
				{
					return;
				}
			}

			serializedObject.Update();

			foreach (var entry in _entries)
			{
				var attribute = entry.Attribute;
				var prop = entry.Property;
				if (attribute.Space > 0)
				{
					for (int i = 0; i < attribute.Space; i++)
					{
						EditorGUILayout.Space();
					}
				}

				if (attribute.Header != null)
				{
					EditorGUILayout.LabelField(new GUIContent(attribute.Header, attribute.HeaderTooltip), EditorStyles.boldLabel);
				}
				
				// An empty or null Label falls back to the property's own display name; the
				// tooltip always comes from the property.
				GUIContent content = new GUIContent(string.IsNullOrEmpty(attribute.Label) ? prop.displayName : attribute.Label, prop.tooltip);
				EditorGUILayout.PropertyField(prop, content, true);
			}
		
			serializedObject.ApplyModifiedProperties();
		}

		/// <summary>
		/// Called when the object has become disabled.
		/// </summary>
		protected virtual void OnDisable()
		{
			_entries.Clear();
		}

		/// <summary>
		/// Called when the object becomes enabled.
		/// </summary>
		protected virtual void OnEnable()
		{
			_entries = new List<InspectorEntry>();
			const System.Reflection.BindingFlags FieldFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance;

			// Properties before Data get orders of -100, -99 and so on, so they sort ahead of Data
			// fields, whose default orders start at 0.
			int index = -100;
			var iterator = serializedObject.GetIterator();
			while (iterator.NextVisible(true))
			{
				if (iterator.propertyPath?.StartsWith("Data") ?? false)
				{
					string dataPath = iterator.propertyPath;
					// The Data field's declared type, read by reflection from the target's type,
					// decides where the child fields are looked up.
					Type dataType = iterator.serializedObject.targetObject.GetType().GetField(dataPath, FieldFlags).FieldType;
					index = 0;
					// This steps into the first child. NextVisible(false) below then moves across
					// siblings until the path leaves the "Data" prefix or the properties end.
					bool more = iterator.NextVisible(true);
					while (more && iterator.propertyPath.StartsWith(dataPath, StringComparison.Ordinal))
					{
						// Child paths look like "Data.fieldName", and the prefix and dot are cut
						// off; for example, "Data.Mass" gives "Mass".
						string fieldName = iterator.propertyPath.Substring(dataPath.Length + 1);
						System.Reflection.FieldInfo field = dataType.GetField(fieldName, FieldFlags);
						// Walks the base classes because GetField does not return private fields
						// declared on a base type.
						for (Type classType = dataType.BaseType; field == null && classType != null; classType = classType.BaseType)
						{
							field = classType.GetField(fieldName, FieldFlags);
						}

						if (field == null)
						{
							Debug.LogError($"Could not find serializable field '{fieldName}' on type '{dataType.FullName}'");
						}
						else
						{
							UnityInspectorPartAttribute atr =
								field.GetCustomAttribute<UnityInspectorPartAttribute>() ?? new UnityInspectorPartAttribute(index);
							_entries.Add(new InspectorEntry(iterator, atr));
						}

						index++;
						more = iterator.NextVisible(false);
					}

					// Ends the walk after Data, so properties that follow it are not added.
					break;
				}

				_entries.Add(new InspectorEntry(iterator, new UnityInspectorPartAttribute(index++)));
			}

			// OrderBy is stable, so entries with equal Order stay in the order they were found.
			_entries = _entries.OrderBy(x => x.Attribute.Order).ToList();
		}
	}
}
