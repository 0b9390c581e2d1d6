/*
 * Inspector for Craters that first draws the crater-specific properties, then places the inherited
 * noise inspector from VertexDataNoiseEditor inside a "Crater Noise" foldout that starts closed.
 */
namespace ModApi.Editor.Planet.Modifiers.VertexData
{
    using System.Collections.Generic;
    using ModApi.Planet.Modifiers.VertexData;
    using UnityEditor;

    /// <summary>
    /// Represents a custom editor for the <see cref="Craters"/> class.
    /// </summary>
    [CustomEditor(typeof(Craters))]
    public class CratersEditor : VertexDataNoiseEditor
    {
        private bool _craterNoiseFoldout;
        private List<SerializedProperty> _craterProperties;

        /// <inheritdoc />
        protected override void DrawInspectorGUI(VertexDataPlanetModifier target)
        {
            foreach (SerializedProperty property in this._craterProperties)
            {
                EditorGUILayout.PropertyField(property, true);
            }

            EditorGUILayout.Space();

            this._craterNoiseFoldout = EditorGUILayout.Foldout(this._craterNoiseFoldout, "Crater Noise");
            if (this._craterNoiseFoldout)
            {
                // The noise fields, domain warping fields and randomize buttons from the base
                // editor appear only while this foldout is open.
                base.DrawInspectorGUI(target);
            }
        }

        /// <inheritdoc />
        protected override void OnEnable()
        {
            base.OnEnable();

            this._craterProperties = new List<SerializedProperty>();
            // The list is rebuilt each time the editor is enabled and is filled by the inherited
            // GetSerializeableProperties helper for the Craters type.
            this.GetSerializeableProperties(typeof(Craters), false, this._craterProperties);
        }
    }
}
