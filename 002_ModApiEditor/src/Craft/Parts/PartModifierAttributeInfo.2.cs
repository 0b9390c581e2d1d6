using System.Collections.Generic;

namespace ModApi.Editor.Craft.Parts
{
    /// <summary>
    /// Provides information about a part modifier script attribute.
    /// </summary>
    public class PartModifierAttributeInfo
    {
        /// <summary>
        /// Initializes a new instance of the PartModifierAttributeInfo class.
        /// </summary>
        /// <param name="name">The attribute name.</param>
        /// <param name="exampleValues">The example values.</param>
        public PartModifierAttributeInfo(string name, IEnumerable<string> exampleValues)
        {
            this.Name = name;
            this.ExampleValues = new List<string>(exampleValues);

            // A single true or false example is widened to both boolean values, so the choices
            // offered are "False" and "True" in either case.
            if (this.ExampleValues.Count == 1)
            {
                if (this.ExampleValues[0].ToLower() == "false" || this.ExampleValues[0].ToLower() == "true")
                {
                    // Uses the platform boolean text, which is "False" and "True".
                    this.ExampleValues = new List<string> { false.ToString(), true.ToString() };
                }
            }
        }

        /// <summary>
        /// Gets a list of example values.
        /// </summary>
        public List<string> ExampleValues { get; private set; }

        /// <summary>
        /// The attribute name.
        /// </summary>
        public string Name { get; private set; }
    }
}
