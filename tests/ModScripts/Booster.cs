/*
 * A minimal part modifier built into the test mod assembly: a data class with one serialized
 * thrust of 10, plus its script and editor script, linked through generics. Tests expect "Booster"
 * in the modifier popup and TestMod.Booster thrust="10" in saved XML.
 */
namespace Assets.Scripts.Craft.Parts.Modifiers
{
    using System;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Attributes;
    using UnityEngine;

    [Serializable]
    [DesignerPartModifier("Booster")]
    [PartModifierTypeId("TestMod.Booster")]
    public class BoosterData : PartModifierData<BoosterScript>
    {
        [SerializeField]
        private float _thrust = 10f;
    }

    public class BoosterScript : PartModifierScript<BoosterData>
    {
    }
}

namespace Assets.Scripts.Craft.Parts.Modifiers.EditorScripts
{
    using ModApi.Craft.Parts.Editor;

    public sealed class BoosterEditorScript : PartModifierEditorScript<BoosterData>
    {
    }
}
