/*
 * Adds Save as XML and Load from XML buttons under the default inspector of a solar system data
 * script. Saving writes the script into a SolarSystem root element and then to a project file;
 * loading passes a chosen file's root to CreateFromXml with the component's game object. Both
 * dialogs start in the folder from GetDefaultSolarSystemPath.
 */
namespace ModApi.Editor.Planet {
	using System.Xml.Linq;
	using ModApi.Planet;
	using UnityEditor;
	using UnityEngine;

	/// <summary>
	/// Custom editor for solar system data scripts.
	/// </summary>
	[CustomEditor(typeof(SolarSystemDataScript))]
	public class SolarSystemDataScriptEditor : Editor {
		/// <inheritdoc />
		public override void OnInspectorGUI() {
			base.OnInspectorGUI();
			if (!(this.target is SolarSystemDataScript solarSystemDataScript)) {
				return;
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			if (GUILayout.Button("Save as XML")) {
				// The XML is built before the dialog opens, so it is built even if the user
				// cancels.
				var document = new XDocument(new XElement("SolarSystem"));
				solarSystemDataScript.Save(document.Root);
				var path = GetDefaultSolarSystemPath();
				var filename = EditorUtility.SaveFilePanelInProject("Save Solar System", solarSystemDataScript.Name + ".xml", "xml", "Save the solar system as XML", path);
				// An empty filename means the dialog was cancelled, so nothing is written.
				if (!string.IsNullOrEmpty(filename)) {
					document.Save(filename);
					AssetDatabase.Refresh();
				}
			}

			EditorGUILayout.Space();
			EditorGUILayout.Space();
			if (GUILayout.Button("Load from XML")) {
				var path = GetDefaultSolarSystemPath();
				var filename = EditorUtility.OpenFilePanel("Load Solar System", path, "xml");
				if (!string.IsNullOrEmpty(filename)) {
					var document = XDocument.Load(filename);
					SolarSystemDataScript.CreateFromXml(document.Root, solarSystemDataScript.gameObject, null, true);
				}
			}
		}

		private string GetDefaultSolarSystemPath() {
			var path = "Assets";

			if (Project.IsEditorModProject) {
				path = "Assets/Resources/SolarSystems";
				// The parent folder must exist before CreateFolder can add SolarSystems under it.
				if (!AssetDatabase.IsValidFolder("Assets/Resources")) {
					AssetDatabase.CreateFolder("Assets", "Resources");
				}
				if (!AssetDatabase.IsValidFolder(path)) {
					AssetDatabase.CreateFolder("Assets/Resources", "SolarSystems");
				}
			}
			else {
				// Outside a mod project this folder is returned as is and is not created here.
				path = "Assets/Resources/InstalledResources/Required/UserData/SolarSystems/__default__/";
			}

			return path;
		}
	}
}
