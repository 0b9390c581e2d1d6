// Stand-in for the game's main assembly (Assembly-CSharp): a stock part modifier that the main assembly defines beside the API assembly's.
namespace ModApi.Craft.Parts.Modifiers
{
    using System;
    using ModApi.Craft.Parts;
    using UnityEngine;

    /// <summary>
    /// The fuel a part holds, written as &lt;FuelTank capacity/&gt;.
    /// </summary>
    [Serializable]
    public class FuelTankData : PartModifierData<FuelTankScript>
    {
        [SerializeField]
        private float _capacity = 100f;
    }

    /// <summary>
    /// The runtime behaviour of the FuelTank modifier.
    /// </summary>
    public class FuelTankScript : PartModifierScript<FuelTankData>
    {
    }
}

namespace ModApi.Craft.Parts.Modifiers.EditorScripts
{
    using ModApi.Craft.Parts.Editor;

    /// <summary>
    /// Associates the FuelTank modifier with a part type when defining parts in the editor.
    /// </summary>
    public sealed class FuelTankEditorScript : PartModifierEditorScript<FuelTankData>
    {
    }
}
