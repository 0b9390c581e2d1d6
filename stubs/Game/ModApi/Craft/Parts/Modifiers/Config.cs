// Stand-in for the game's API assembly (ModApi): the stock Config part modifier, which every part has.
namespace ModApi.Craft.Parts.Modifiers
{
    using System;
    using ModApi.Craft.Parts;
    using ModApi.Craft.Parts.Editor.Attributes;
    using UnityEngine;

    /// <summary>
    /// The general settings of a part, written as &lt;Config category mass price sortOrder/&gt;.
    /// </summary>
    [Serializable]
    public class ConfigData : PartModifierData<ConfigScript>
    {
        [SerializeField]
        private string _category = string.Empty;

        [SerializeField]
        [UnityInspectorPart(10, Label = "Mass (t)")]
        private float _mass = 1f;

        [SerializeField]
        [UnityInspectorPart(-1, Space = 1, Header = "Cost", HeaderTooltip = "What the part costs.")]
        private int _price = 100;

        [SerializeField]
        private int _sortOrder;
    }

    /// <summary>
    /// The runtime behaviour of the Config modifier.
    /// </summary>
    public class ConfigScript : PartModifierScript<ConfigData>
    {
    }
}

namespace ModApi.Craft.Parts.Modifiers.EditorScripts
{
    using ModApi.Craft.Parts.Editor;

    /// <summary>
    /// Associates the Config modifier with a part type when defining parts in the editor.
    /// </summary>
    public sealed class ConfigEditorScript : PartModifierEditorScript<ConfigData>
    {
    }
}
