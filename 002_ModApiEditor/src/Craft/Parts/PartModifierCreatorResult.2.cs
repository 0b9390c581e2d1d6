namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Represents the result of creating a part modifier.
    /// </summary>
    public class PartModifierCreatorResult
    {
        /// <summary>
        /// Initializes a new instance of the PartModifierCreatorResult class.
        /// </summary>
        /// <param name="modifierType">The modifier type.</param>
        /// <param name="modifierScriptType">The modifier script type.</param>
        /// <param name="behaviourType">The behaviour type.</param>
        public PartModifierCreatorResult(string modifierType, string modifierScriptType, string behaviourType)
        {
            // The creator passes the data type name here, for example "FooData" for modifier
            // "Foo".
            this.ModifierType = modifierType;
            // Receives the editor script type name, for example "FooEditorScript".
            this.ModifierScriptType = modifierScriptType;
            // Receives the runtime script type name, for example "FooScript".
            this.BehaviourType = behaviourType;
        }

        /// <summary>
        /// The modifier behavior type name.
        /// </summary>
        public string BehaviourType { get; private set; }

        /// <summary>
        /// The modifier script type name.
        /// </summary>
        public string ModifierScriptType { get; private set; }

        /// <summary>
        /// The modifier type name.
        /// </summary>
        public string ModifierType { get; private set; }
    }
}
