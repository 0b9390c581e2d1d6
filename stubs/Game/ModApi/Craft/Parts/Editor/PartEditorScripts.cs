// Stand-in for the game's API assembly (ModApi): the editor-only components that hold a part's data in a part prefab.
namespace ModApi.Craft.Parts.Editor
{
    using UnityEngine;

    /// <summary>
    /// Base of the editor scripts of a part prefab.
    /// </summary>
    public abstract class PartEditorScriptBase : MonoBehaviour
    {
        /// <summary>
        /// Checks the script's data, logs each problem and returns false when it is not valid.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }
    }

    /// <summary>
    /// An editor script holding data of type <typeparamref name="T"/> in its public <see cref="Data"/> field.
    /// </summary>
    public abstract class PartEditorScriptBase<T> : PartEditorScriptBase where T : class, new()
    {
        public T Data = new T();

        /// <inheritdoc />
        public override bool Validate()
        {
            if (this.Data == null)
            {
                Debug.LogError("The '" + this.GetType().Name + "' script on '" + this.name + "' has no data.", this);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Base of the editor scripts that hold a part modifier.
    /// </summary>
    public abstract class PartModifierEditorScript : PartEditorScriptBase
    {
        public abstract PartModifierData GetPartModifier();

        public abstract void SetPartModifier(PartModifierData partModifier);
    }

    /// <summary>
    /// An editor script holding a part modifier of type <typeparamref name="TData"/> in its public Data field.
    /// </summary>
    public abstract class PartModifierEditorScript<TData> : PartModifierEditorScript where TData : PartModifierData, new()
    {
        public TData Data = new TData();

        /// <inheritdoc />
        public override PartModifierData GetPartModifier()
        {
            return this.Data;
        }

        /// <inheritdoc />
        public override void SetPartModifier(PartModifierData partModifier)
        {
            this.Data = (TData)partModifier;
        }

        /// <inheritdoc />
        public override bool Validate()
        {
            if (this.Data == null)
            {
                Debug.LogError("The '" + this.GetType().Name + "' modifier on '" + this.name + "' has no data.", this);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds the part type data on the PartType object of a part.
    /// </summary>
    public class PartTypeEditorScript : PartEditorScriptBase<PartType>
    {
        /// <inheritdoc />
        public override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.Data.Id))
            {
                Debug.LogError("The part type on '" + this.name + "' has no ID.", this);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds the data of a designer part.
    /// </summary>
    public class DesignerPartEditorScript : PartEditorScriptBase<DesignerPart>
    {
        /// <inheritdoc />
        public override bool Validate()
        {
            if (!base.Validate())
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(this.Data.Name))
            {
                Debug.LogError("The designer part on '" + this.name + "' has no name.", this);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Holds the data of an attach point.
    /// </summary>
    public class AttachPointEditorScript : PartEditorScriptBase<AttachPoint>
    {
    }
}
