/*
 * Inspector for PlanetTerrainDataScript and its subclasses, used as a fallback editor. It draws
 * every visible property except the randomization options and ignore list, then offers a button
 * that adds a biome object. Next it draws those two randomization properties and applies the
 * edits. The Randomize button then randomizes each child modifier that supports randomization and
 * is not on the ignore list, and may regenerate the preview in an open designer.
 */
namespace ModApi.Editor.Planet
{
    using System.Linq;
    using ModApi.Planet;
    using ModApi.Planet.Modifiers;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Represents the editor for the <see cref="PlanetTerrainDataScript"/> class.
    /// </summary>
    [CustomEditor(typeof(PlanetTerrainDataScript), true, isFallback = true)]
    public class PlanetTerrainDataScriptEditor : Editor
    {
        private SerializedProperty _randomIgnoreListProperty;
        private SerializedProperty _randomOptionsProperty;

        /// <inheritdoc />
        public override void OnInspectorGUI()
        {
            PlanetTerrainDataScript target = this.target as PlanetTerrainDataScript;
            if (target == null)
            {
                return;
            }

            // Update pulls in current values before drawing. ApplyModifiedProperties runs before
            // the Randomize button, so randomizing uses the options just edited.
            this.serializedObject.Update();

            SerializedProperty iterator = null;
            // The first pass creates the iterator and enters with true to reach the first
            // property. Later passes step to the next sibling without descending, because
            // PropertyField with true already draws children.
            while (iterator != null ? iterator.NextVisible(false) : (iterator = this.serializedObject.GetIterator()).NextVisible(true))
            {
                if (iterator.name == this._randomOptionsProperty.name || iterator.name == this._randomIgnoreListProperty.name)
                {
                    continue;
                }

                EditorGUILayout.PropertyField(iterator, true);
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            if (GUILayout.Button("Add Biome"))
            {
                // The new biome is parented under the target's first child without keeping its
                // world position, then selected so it shows in the inspector.
                GameObject newBiome = new GameObject("New Biome", typeof(PlanetBiome));
                newBiome.transform.SetParent(target.transform.GetChild(0), false);
                Selection.activeGameObject = newBiome;
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();
            EditorGUILayout.Space();

            EditorGUILayout.PropertyField(this._randomOptionsProperty, true);
            EditorGUILayout.PropertyField(this._randomIgnoreListProperty, true);

            EditorGUILayout.Space();

            this.serializedObject.ApplyModifiedProperties();

            if (GUILayout.Button("Randomize"))
            {
                var ignoreList = target.RandomizationIgnoreList;
                var modifiers = target.GetComponentsInChildren<PlanetModifier>();
                // GetComponentsInChildren also searches the target's own object, and by default it
                // skips inactive objects.
                for (var i = 0; i < modifiers.Length; ++i)
                {
                    PlanetModifier modifier = modifiers[i];
                    if (modifier.SupportsRandomization && !ignoreList.Contains(modifier))
                    {
                        modifier.Randomize(target.RandomizationOptions);
                    }
                }

                // The planet is regenerated only when a designer is open and has regeneration on
                // randomize enabled.
                ModApi.PlanetStudio.ICelestialBodyDesigner designer = ModApi.PlanetStudio.PlanetStudioBase.Instance.CelestialBodyDesigner;
                if (designer != null && designer.RegenOnRandomize)
                {
                    designer.ViewCelestialBody(false, false).Log();
                }
            }
        }

        /// <inheritdoc />
        protected virtual void OnEnable()
        {
            // These names must match the serialized field names; the properties are used both to
            // skip these fields in the main loop and to draw them after the Add Biome button.
            this._randomOptionsProperty = this.serializedObject.FindProperty("_randomizationOptions");
            this._randomIgnoreListProperty = this.serializedObject.FindProperty("_randomizationIgnoreList");
        }
    }
}
