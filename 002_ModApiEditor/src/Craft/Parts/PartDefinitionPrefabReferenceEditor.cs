/*
 * Inspector for a part's prefab reference that shows the prefab path field under a "Select Stock
 * Prefab" dropdown. Picking a menu item writes that item's path into the _prefabPath property. The
 * menu is built again in each OnEnable. In a mod project it comes from the PartType elements of
 * the stock part XML; otherwise it comes from the .prefab files in the Resources prefab folder.
 */
using System.IO;
using System.Xml.Linq;
using Dorteria.ModTools;
using Dorteria.ModTools.Editor;
using ModApi.Craft.Parts.Editor;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
	/// <summary>
	/// An editor for the <see cref="ModApi.Craft.Parts.Editor.PartDefinitionPrefabReference"/> class.
	/// </summary>
	[CustomEditor(typeof(ModApi.Craft.Parts.Editor.PartDefinitionPrefabReference))]
	public class PartDefinitionPrefabReferenceEditor : UnityEditor.Editor
	{

		private SerializedProperty _prefabPath;
		private GenericMenu _stockPrefabMenu;
		private Rect _stockPrefabMenuRect;
	
		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.Space();
			EditorGUILayout.Space();

			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUIContent content = new GUIContent("Select Stock Prefab", "Select a stock prefab to use for this part.");
			bool clicked = EditorGUILayout.DropdownButton(content, FocusType.Keyboard, GUILayout.Width(200f));
			// Layout rects are only valid during Repaint, so the button's rect is kept from that
			// pass and used to anchor the dropdown on the click event.
			if (Event.current.type == EventType.Repaint)
				_stockPrefabMenuRect = GUILayoutUtility.GetLastRect();
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();

			EditorGUILayout.Space();
			EditorGUILayout.Space();

			if (clicked)
			{
				// Clears keyboard focus before the menu opens, so no control keeps focus while the
				// path is being changed.
				GUI.FocusControl(null);
				_stockPrefabMenu.DropDown(_stockPrefabMenuRect);
			}

			EditorGUILayout.PropertyField(_prefabPath);

			serializedObject.ApplyModifiedProperties();
		}

		protected virtual void OnEnable()
		{
			_prefabPath = serializedObject.FindProperty("_prefabPath");
			_stockPrefabMenu = CreateStockPrefabMenu();
		}

		private GenericMenu CreateStockPrefabMenu()
		{
			var menu = new GenericMenu();

			// Each menu item shows the part type id, uses the prefab path as its tooltip, and
			// passes that path to OnStockPrefabSelected.
			if (Project.IsEditorModProject)
			{
				foreach (XElement xPartType in StockPartData.PartXml.Elements("Parts").Elements("Part").Elements("PartType"))
				{
					var partTypeId = (string)xPartType.Attribute("id");
					var partPrefabPath = (string)xPartType.Attribute("prefabPath");

					menu.AddItem(new GUIContent(partTypeId, partPrefabPath),
						false, OnStockPrefabSelected, partPrefabPath);
				}
			}
			else
			{
				const string resourcePrefabsPath = "Assets/Resources/Craft/Parts/Prefabs/";

				var dir = new DirectoryInfo(resourcePrefabsPath);
				// Three parents up from the prefab folder is the Resources folder, so removing it
				// leaves a path like "Craft/Parts/Prefabs/X.prefab".
				string absoluteResourcePrefabsPath = dir.Parent.Parent.Parent.FullName;
				var files = dir.GetFiles("*.prefab");

				foreach (var file in files)
				{
					// Example: a file ending in Resources/Craft/Parts/Prefabs/Tank.prefab becomes
					// "Craft/Parts/Prefabs/Tank.prefab" once the absolute Resources path is
					// removed, backslashes become slashes and the leading slash is trimmed. Its
					// menu label is "Tank".
					string prefabPath =
						file.FullName.Replace(absoluteResourcePrefabsPath, string.Empty).Replace('\\', '/').TrimStart('/');
					var text = file.Name.Remove(file.Name.LastIndexOf('.'));

					menu.AddItem(new GUIContent(text, prefabPath), false, OnStockPrefabSelected, prefabPath);
				}
			}

			return menu;
		}

		/// <summary>
		/// Menu callback that writes through serializedObject instead of setting the field
		/// directly, so the change is applied like any other inspector edit.
		/// </summary>
		private void OnStockPrefabSelected(object path)
		{
			var target = base.target as ModApi.Craft.Parts.Editor.PartDefinitionPrefabReference;
			if (target == null)
				return;

			serializedObject.Update();
			_prefabPath.stringValue = path.ToString();
			serializedObject.ApplyModifiedProperties();
		}
	}
}
