using ModApi.Craft.Parts.Editor;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
	/// <summary>
	/// An editor for the <see cref="ModApi.Craft.Parts.Editor.PartDefinitionCamera"/> class.
	/// </summary>
	[CustomEditor(typeof(ModApi.Craft.Parts.Editor.PartDefinitionCamera))]
	public class PartDefinitionCameraEditor : UnityEditor.Editor
	{

		private SerializedProperty _cameraFocusTransform;

		/// <summary>
		/// Draws the focus field and a button that aims the camera at that focus.
		/// </summary>
		public override void OnInspectorGUI()
		{
			serializedObject.Update();

			EditorGUILayout.PropertyField(_cameraFocusTransform);

			EditorGUILayout.Separator();
			EditorGUILayout.Separator();

			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			if (GUILayout.Button(new GUIContent("CenterCamera"), GUILayout.Width(300f)))
			{
				OnCenterCameraClicked();
			}
			GUILayout.EndHorizontal();

			serializedObject.ApplyModifiedProperties();
		}

		/// <summary>
		/// Called when the selection property of the <see cref="Selection"/> class has changed.
		/// </summary>
		public void OnSelectionChanged()
		{
			// Each time the selection changes, the inspected camera becomes the only enabled part
			// camera.
			DisablePartCamerasExcept((PartDefinitionCamera)target);
		}

		/// <summary>
		/// Called when the scriptable object is being disabled.
		/// </summary>
		protected virtual void OnDisable()
		{
			// Unsubscribing mirrors the subscription in OnEnable, so a disabled editor no longer
			// reacts to selection changes.
			Selection.selectionChanged -= OnSelectionChanged;
		}

		/// <summary>
		/// Called when the scriptable object is being enabled.
		/// </summary>
		protected virtual void OnEnable()
		{
			Selection.selectionChanged += OnSelectionChanged;
			_cameraFocusTransform = serializedObject.FindProperty("_cameraFocusTransform");
		}

		/// <summary>
		/// Disable all part cameras in the scene except for the specified camera.
		/// </summary>
		/// <param name="excludedPartDefCamera">The excluded part def camera.</param>
		private void DisablePartCamerasExcept(PartDefinitionCamera excludedPartDefCamera)
		{
			// FindObjectsOfTypeAll also returns objects that aren't in the open scene, so their
			// cameras are switched off too.
			foreach (PartDefinitionCamera partDefCamera in Resources.FindObjectsOfTypeAll<PartDefinitionCamera>())
			{
				if (excludedPartDefCamera.gameObject != partDefCamera)
				{
					partDefCamera.GetComponent<Camera>().enabled = false;
				}
			}

			// The kept camera is enabled after the loop, so it ends up enabled whatever the loop
			// did to it.
			excludedPartDefCamera.GetComponent<Camera>().enabled = true;
		}

		/// <summary>
		/// Called when the center camera button is clicked.
		/// </summary>
		private void OnCenterCameraClicked()
		{
			var partDefinitionCamera = (PartDefinitionCamera) target;
			if (partDefinitionCamera.CameraFocusTransform != null)
			{
				// The camera's own up vector is kept, so it turns toward the focus without
				// rolling.
				partDefinitionCamera.Camera.transform.LookAt(partDefinitionCamera.CameraFocusTransform, partDefinitionCamera.Camera.transform.up);
			}
			else
			{
				Debug.LogError("Camera focus transform not set");
			}
		}
	}
}
