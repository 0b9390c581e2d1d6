// Stand-in for the game's API assembly (ModApi): part components, subpart types, material levels and designer categories.
namespace ModApi.Craft.Parts
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The runtime behaviour of a part modifier.
    /// </summary>
    public abstract class PartModifierScript : MonoBehaviour
    {
    }

    /// <summary>
    /// The runtime behaviour of a part modifier with data of type <typeparamref name="TData"/>.
    /// </summary>
    public abstract class PartModifierScript<TData> : PartModifierScript where TData : PartModifierData
    {
    }

    /// <summary>
    /// Marks a collider of a part; one of them is the primary collider.
    /// </summary>
    public class PartColliderScript : MonoBehaviour
    {
        [SerializeField]
        private bool _isPrimary;

        public bool IsPrimary
        {
            get { return this._isPrimary; }
        }
    }

    /// <summary>
    /// Marks a renderer of a part.
    /// </summary>
    public class PartMeshScript : MonoBehaviour
    {
    }

    /// <summary>
    /// A subpart of a part type, read from &lt;SubpartType index xmlName displayName/&gt;.
    /// </summary>
    [Serializable]
    public class SubpartType
    {
        /// <summary>
        /// The most subparts a part type can have.
        /// </summary>
        public const int MaxCountPerPart = 4;

        public SubpartType(int index, string xmlName, string displayName)
        {
            this.Index = index;
            this.XmlName = xmlName;
            this.DisplayName = displayName;
        }

        public int Index { get; }

        public string XmlName { get; }

        public string DisplayName { get; }
    }

    /// <summary>
    /// The material level of a submesh of a part.
    /// </summary>
    public enum PartMeshMaterialLevel
    {
        Primary,
        Trim1,
        Trim2,
        Trim3
    }

    /// <summary>
    /// A category of the designer's part list.
    /// </summary>
    public class DesignerPartCategory : ScriptableObject
    {
        [SerializeField]
        private string _id;

        [SerializeField]
        private string _displayName;

        public string Id
        {
            get { return this._id; }
        }
    }

    /// <summary>
    /// The list of designer part categories of the game.
    /// </summary>
    public class DesignerPartCategories : ScriptableObject
    {
        [SerializeField]
        private List<DesignerPartCategory> _categories = new List<DesignerPartCategory>();

        /// <summary>
        /// Replaces the stored categories with the given ones.
        /// </summary>
        public void ReplaceCategories(List<DesignerPartCategory> categories)
        {
            this._categories = new List<DesignerPartCategory>(categories);
        }
    }
}
