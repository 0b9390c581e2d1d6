/*
 * Draws the inspector for one or more selected part definitions. It offers buttons that save or
 * validate every selected part, and buttons that add designer parts and attachment points. A popup
 * with an Add button attaches a chosen modifier type, but it is shown only when exactly one part
 * is selected. The popup list is built once, in static fields shared by every instance of this
 * editor, on the first OnEnable. A placeholder comes first, then any mod-project modifier types,
 * then the stock modifier types, each group sorted by display text. Each action hands its work to
 * PartUtility and, when something was created, selects its game object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorteria.ModTools;
using Dorteria.ModTools.Editor;
using ModApi.Craft.Parts.Editor;
using ModApi.Craft.Parts.Modifiers.EditorScripts;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
	/// <summary>
	/// An editor for the <see cref="ModApi.Craft.Parts.Editor.PartDefinition"/> class.
	/// </summary>
	[CustomEditor(typeof(ModApi.Craft.Parts.Editor.PartDefinition))]
	[CanEditMultipleObjects]
	public class PartDefinitionEditor : UnityEditor.Editor
	{
		/// <summary>
		/// Shared by every instance and set after the first OnEnable, so the modifier list is built
		/// only once and reused by later inspectors.
		/// </summary>
		private static bool _editorInitialized;

		/// <summary>
		/// Cached from Project.IsEditorModProject at initialization; it decides whether
		/// mod-assembly modifier types join the popup.
		/// </summary>
		private static bool _isModProject;

		/// <summary>
		/// Popup entries in display order; index 0 is the placeholder, so a fresh selection index
		/// of 0 never adds anything.
		/// </summary>
		private static List<ModifierListEntry> _modifierList;
	
		/// <summary>
		/// Per-inspector position in _modifierList; it starts at 0, which is the placeholder entry.
		/// </summary>
		private int _modifierSelectedIndex;
	
		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.Separator();
			EditorGUILayout.Separator();
			if (GUILayout.Button("Save Part"))
			{
				OnSavePartClicked();
			}

			EditorGUILayout.Separator();
			EditorGUILayout.Separator();
			if (GUILayout.Button("Validate Part"))
			{
				OnValidatePartClicked();
			}
		
			EditorGUILayout.Separator();
			EditorGUILayout.Separator();
			EditorGUILayout.Separator();
		
			// The modifier popup and Add button appear only for a single target, since
			// OnAddModifierClicked works on target alone.
			if (targets.Length == 1)
			{
				EditorGUILayout.BeginHorizontal();
				_modifierSelectedIndex =
					EditorGUILayout.Popup(
						new GUIContent("Add Modifiers",
							"Add new or existing modifiers to the part. Modifiers affect the behavior of parts."),
						_modifierSelectedIndex,
						_modifierList.Select(x => new GUIContent(x.DisplayText)).ToArray());
				// The range check keeps a stale index from throwing. A null entry or a placeholder
				// entry (the heading or the dashed divider) makes the Add click do nothing.
				ModifierListEntry selectedEntry = _modifierSelectedIndex >= 0 && _modifierSelectedIndex < _modifierList.Count
					? _modifierList[_modifierSelectedIndex]
					: null;
				GUIContent addButtonTooltip = new GUIContent("Add",
					"Add new or existing modifiers to the part. Modifiers affect the behavior of parts.");
				if (GUILayout.Button(addButtonTooltip, GUILayout.Width(60f)) && selectedEntry != null && !selectedEntry.IsPlaceholderText)
				{
					OnAddModifierClicked(selectedEntry);
				}

				EditorGUILayout.EndHorizontal();
			}

			EditorGUILayout.BeginHorizontal();
			const string designerTip = "Add a new designer part.";
			EditorGUILayout.PrefixLabel(new GUIContent("Designer Parts",designerTip));
			if (GUILayout.Button("Add Designer Part"))
			{
				OnNewDesignerPartClicked();
			}
			EditorGUILayout.EndHorizontal();

			EditorGUILayout.BeginHorizontal();
			const string attachPointTip = "Add attachment points to the part.";
			EditorGUILayout.PrefixLabel(new GUIContent("Attach Points",attachPointTip));
			if (GUILayout.Button(new GUIContent("Add Attach Point",attachPointTip)))
			{
				OnAddAttachPointClicked();
			}
			EditorGUILayout.EndHorizontal();

			serializedObject.ApplyModifiedProperties();
		}

		/// <summary>
		/// Scans the project's main assembly and the assembly holding ConfigEditorScript for
		/// PartModifierEditorScript subclasses, skipping abstract types.
		/// </summary>
		private static List<Type> GetStockModifierTypes()
		{
			// Get list of assemblies to search
			List<System.Reflection.Assembly> assemblies =
				new List<System.Reflection.Assembly>
				{
					Project.MainAssembly,
					typeof(ConfigEditorScript).Assembly
				};

			List<Type> stockModifierTypes = new List<Type>();
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					if (typeof(PartModifierEditorScript).IsAssignableFrom(type) && !type.IsAbstract)
					{
						stockModifierTypes.Add(type);
					}
				}
			}

			return stockModifierTypes;
		}

		/// <summary>
		/// Builds the popup list. Example: with mod types B and A, the order is placeholder, A, B,
		/// dashed divider, then the sorted stock types; with no mod types the divider is left out
		/// as well.
		/// </summary>
		private static void InitializeEditor()
		{
			_isModProject = Project.IsEditorModProject;

			// Build modifier list
			_modifierList = new List<ModifierListEntry>();
			_modifierList.Add(new ModifierListEntry("--Select Modifier to Add--", true));
			if (_isModProject)
			{
				List<Type> modTypes =
					ProjectAssemblies.GetTypes<PartModifierEditorScript>(false);
				if (modTypes.Count > 0)
				{
					_modifierList.AddRange(modTypes
						.Select(x => new ModifierListEntry(x))
						.OrderBy(x => x.DisplayText));
					_modifierList.Add(new ModifierListEntry("---------------------", true));
				}
			}
			_modifierList.AddRange(GetStockModifierTypes()
				.Select(x => new ModifierListEntry(x))
				.OrderBy(x => x.DisplayText));
		}

		/// <summary>
		/// Adds one attach point to every selected part, but only the last one returned is selected
		/// afterward. Nothing is selected if AddAttachPoint returned null for the last target.
		/// </summary>
		private void OnAddAttachPointClicked()
		{
			AttachPointEditorScript attachPoint = null;
			foreach (PartDefinition partDefinition in targets)
			{
				attachPoint = PartUtility.AddAttachPoint(partDefinition);
			}
			if (attachPoint != null)
			{
				Selection.activeGameObject = attachPoint.gameObject;
			}
		}

		/// <summary>
		/// Only reached from the single-target popup, so the modifier goes on target; a null
		/// ModifierType, as placeholder entries have, adds nothing.
		/// </summary>
		private void OnAddModifierClicked(ModifierListEntry modifier)
		{
			var type = modifier.ModifierType;
		
			var curPartDef = (PartDefinition)target;
			if (type != null)
			{
				var modifierEditorObj = PartUtility.AddModifier(curPartDef, type);
				if (modifierEditorObj != null)
				{
					Selection.activeGameObject = modifierEditorObj.gameObject;
				}
			}
		}

		/// <summary>
		/// Same pattern as OnAddAttachPointClicked: one designer part per target, and only the last
		/// one returned is selected.
		/// </summary>
		private void OnNewDesignerPartClicked()
		{
			GameObject designerPartObj = null;
			foreach (PartDefinition partDefinition in targets)
			{
				designerPartObj = PartUtility.AddDesignerPart(partDefinition);
			}
			if (designerPartObj != null)
			{
				Selection.activeGameObject = designerPartObj;
			}
		}

		private void OnSavePartClicked()
		{
			foreach (PartDefinition partDefinition in targets)
			{
				PartUtility.SavePart(partDefinition);
			}
		}

		private void OnValidatePartClicked()
		{
			foreach (PartDefinition partDefinition in targets)
			{
				PartUtility.ValidatePart(partDefinition);
			}
		}

		/// <summary>
		/// Runs for each new inspector, but the static guard lets InitializeEditor run only the
		/// first time. Modifier types added later won't appear until that static state is reset.
		/// </summary>
		protected virtual void OnEnable()
		{
			if (!_editorInitialized)
			{
				InitializeEditor();
				_editorInitialized = true;
			}
		}

		/// <summary>
		/// One popup row, holding either a placeholder text that cannot be added or a modifier type
		/// with a derived display name.
		/// </summary>
		private class ModifierListEntry
		{
			public ModifierListEntry(string displayText, bool isPlaceholderText)
			{
				DisplayText = displayText;
				IsPlaceholderText = isPlaceholderText;
			}

			/// <summary>
			/// Derives the name from the type of a public field named Data, dropping a trailing
			/// "Data". A field of type FuelTankData gives "FuelTank", while a type named exactly
			/// "Data" is kept because its length is not above 4.
			/// </summary>
			public ModifierListEntry(Type modifierType)
			{
				if (modifierType == null) throw new ArgumentNullException("modifierType");

				ModifierType = modifierType;
				IsPlaceholderText = false;

				var fieldInfo = modifierType.GetField("Data");
				if (fieldInfo != null)
				{
					DisplayText = fieldInfo.FieldType.Name;
					if (DisplayText.EndsWith("Data", StringComparison.Ordinal) && DisplayText.Length > 4)
						DisplayText = DisplayText.Remove(DisplayText.Length - 4);
				}

				// Reached when there is no public Data field, so DisplayText is still null; an
				// error is logged and the type's own name is used instead.
				if (string.IsNullOrWhiteSpace(DisplayText))
				{
					Debug.LogError(
						"Unable to determine the display text for modifier of type '" + modifierType.FullName + "'.");
					DisplayText = modifierType.Name;
				}
			}

			public string DisplayText { get; private set; }
			public bool IsPlaceholderText { get; private set; }
			public Type ModifierType { get; private set; }
		}
	}
}
