/*
 * Inspector for VertexDataNoise and editors derived from it. It draws the fields reported by
 * GetCurrentFields, then the nested domain warping fields, then seed and randomize buttons that
 * may trigger a preview regeneration. Reflection reaches the private _domainWarping field so that
 * a missing instance can be created before its inspector fields are listed.
 */
namespace ModApi.Editor.Planet.Modifiers.VertexData
{
    using System.Reflection;
    using ModApi.Planet.Modifiers.VertexData;
    using UnityEditor;
    using UnityEngine;

    /// <summary>
    /// Represents a custom editor for the <see cref="VertexDataNoise"/> class.
    /// </summary>
    [CustomEditor(typeof(VertexDataNoise))]
    public class VertexDataNoiseEditor : VertexDataPlanetModifierEditor
    {
        private SerializedProperty _domainWarping;
        private FieldInfo _domainWarpingField;

        /// <inheritdoc />
        protected override void DrawInspectorGUI(VertexDataPlanetModifier target)
        {
            VertexDataNoise vertexDataNoise = (VertexDataNoise)target;

            foreach (FieldInfo field in vertexDataNoise.GetCurrentFields())
            {
                // Adds a blank gap just before the _dataIndex field, separating it from the fields
                // drawn earlier.
                if (field.Name == "_dataIndex")
                {
                    EditorGUILayout.Space();
                }

                // A field with no matching serialized property is simply not drawn.
                SerializedProperty property = this.serializedObject.FindProperty(field.Name);
                if (property != null)
                {
                    EditorGUILayout.PropertyField(property, true);
                }
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            // The value is read straight from the target object. A null value is replaced with a
            // new DomainWarping so that GetInspectorFields has an instance to work on.
            VertexDataNoise.DomainWarping domainWarping = (VertexDataNoise.DomainWarping)this._domainWarpingField.GetValue(target);
            if (domainWarping == null)
            {
                domainWarping = new VertexDataNoise.DomainWarping();
                this._domainWarpingField.SetValue(target, domainWarping);
            }

            foreach (FieldInfo field in domainWarping.GetInspectorFields())
            {
                SerializedProperty property = this._domainWarping.FindPropertyRelative(field.Name);
                if (property != null)
                {
                    EditorGUILayout.PropertyField(property);
                }
            }

            EditorGUILayout.Space();
            EditorGUILayout.Space();

            bool doRegen = false;
            if (GUILayout.Button("Random Seed"))
            {
                // Random Seed passes only the RandomSeed flag, while Randomize below passes All.
                vertexDataNoise.Randomize(ModApi.Planet.Modifiers.PlanetModifierRandomizationFlags.RandomSeed);
                doRegen = true;
            }

            if (GUILayout.Button("Randomize"))
            {
                vertexDataNoise.Randomize(ModApi.Planet.Modifiers.PlanetModifierRandomizationFlags.All);
                doRegen = true;
            }

            // Both buttons share one regen step, which only runs when a designer is open and has
            // regeneration on randomize enabled.
            if (doRegen)
            {
                ModApi.PlanetStudio.ICelestialBodyDesigner designer = ModApi.PlanetStudio.PlanetStudioBase.Instance.CelestialBodyDesigner;
                if (designer != null && designer.RegenOnRandomize)
                {
                    designer.ViewCelestialBody(false, false).Log();
                }
            }
        }

        /// <inheritdoc />
        protected override void OnEnable()
        {
            base.OnEnable();

            this._domainWarping = this.serializedObject.FindProperty("_domainWarping");

            // This lookup depends on the private instance field keeping exactly this name, the
            // same name used for the serialized property above.
            this._domainWarpingField = typeof(VertexDataNoise).GetField("_domainWarping", BindingFlags.NonPublic | BindingFlags.Instance);
        }
    }
}
