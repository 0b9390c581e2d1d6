/*
 * Holds the class names of the data, editor script and behaviour types that PartModifierCreator
 * generated for a new part modifier.
 */
namespace ModApi.Editor.Craft.Parts
{
    public class PartModifierCreatorResult
    {
        /// <summary>
        /// Arguments come in the order data class, editor script class, behaviour class, not in the
        /// order the properties are declared.
        /// </summary>
        public PartModifierCreatorResult(string modifierType, string modifierScriptType, string behaviourType)
        {
            ModifierType = modifierType;
            ModifierScriptType = modifierScriptType;
            BehaviourType = behaviourType;
        }

        public string BehaviourType { get; private set; }
        public string ModifierScriptType { get; private set; }
        public string ModifierType { get; private set; }
    }
}
