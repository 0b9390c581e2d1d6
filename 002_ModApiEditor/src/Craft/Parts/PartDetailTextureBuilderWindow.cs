/*
 * Editor window that collects up to four source image paths and an output name, then passes them
 * to PartUtility.CreatePartDetailTexture and logs the returned path. Only slot 0, the detail
 * texture, can be edited; slots 1 to 3 are drawn disabled and passed through as they are. The last
 * browsed folder for each slot is kept in a static array shared by every window, and it starts as
 * "Assets/".
 */
using System;
using System.IO;
using Dorteria.ModTools.Editor;
using UnityEditor;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
	/// <summary>
	/// A Unity editor window for building part detail textures.
	/// </summary>
	public class PartDetailTextureBuilderWindow : EditorWindow
	{
		/// <summary>
		/// Indexed by slot number 0 to 3; each item is the folder that slot's file browser opens
		/// in.
		/// </summary>
		private static readonly string[] _lastDirectory;

		private string _outputTextureName;

		private string[] _texturePaths;

		static PartDetailTextureBuilderWindow()
		{
			_lastDirectory = new string[4];
			SetLastDirectory(0, null);
			SetLastDirectory(1, null);
			SetLastDirectory(2, null);
			SetLastDirectory(3, null);
		}

		public PartDetailTextureBuilderWindow()
		{
			titleContent = new GUIContent("Detail Texture Builder");
			_texturePaths = new string[4];
		}

		private static string GetTextureDisplayName(int channel)
		{
			switch (channel)
			{
				case 0:
					return "Detail Texture";
				default:
					return "Unused Texture";
			}
		}

		protected virtual void OnGUI()
		{
			// Rebuilds the slot array if it is missing or the wrong size, so the loop below can
			// index 0 to 3.
			if (_texturePaths == null || _texturePaths.Length != 4)
				_texturePaths = new string[4];

			EditorGUILayout.LabelField("Part Detail Texture Builder");
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			for (int i = 0; i < 4; i++)
			{
				EditorGUI.BeginDisabledGroup(i > 0);
				EditorGUILayout.BeginHorizontal();
				_texturePaths[i] = EditorGUILayout.TextField(GetTextureDisplayName(i), _texturePaths[i]);
				if (GUILayout.Button("Browse", GUILayout.Width(80f)))
				{
					// The slot path is replaced by whatever the panel returns. The output name and
					// the last folder change only when that result is not blank.
					_texturePaths[i] = EditorUtility.OpenFilePanelWithFilters(GetTextureDisplayName(i), _lastDirectory[i], new []{"Image files", "png,jpg,jpeg,bmp"});
					if (!string.IsNullOrWhiteSpace(_texturePaths[i]))
					{
						if (i == 0)
						{
							// The output name becomes the file name without its last extension;
							// for example, tex/hull.detail.png gives "hull.detail".
							_outputTextureName = new FileInfo(_texturePaths[i]).Name;
							_outputTextureName = _outputTextureName.Substring(0, _outputTextureName.LastIndexOf('.'));
						}

						SetLastDirectory(i, _texturePaths[i]);	
					}
					GUI.FocusControl(null);
				}
				EditorGUILayout.EndHorizontal();
				EditorGUI.EndDisabledGroup();
				EditorGUILayout.Space();
			}
		
			_outputTextureName = EditorGUILayout.TextField("Texture Name", _outputTextureName);
		
			EditorGUILayout.Space();
			EditorGUILayout.Space();
			// Building stays disabled until the output name has non-blank text.
			EditorGUI.BeginDisabledGroup(string.IsNullOrWhiteSpace(_outputTextureName));
			if (GUILayout.Button("Build Detail Texture"))
			{
				string texturePath = PartUtility.CreatePartDetailTexture(_outputTextureName, _texturePaths[0], _texturePaths[1], _texturePaths[2], _texturePaths[3]);
				Debug.Log("Part Detail Texture Created: " + texturePath);
			}
			EditorGUI.EndDisabledGroup();
		}

		private static void SetLastDirectory(int channel, string filePath)
		{
			if (!string.IsNullOrWhiteSpace(filePath))
			{
				// Keeps only the containing folder, so the next browse for this slot opens where
				// the last file was chosen.
				_lastDirectory[channel] = new FileInfo(filePath).Directory.FullName;
			}
			else
			{
				_lastDirectory[channel] = @"Assets/";
			}
		}
	}
}
