/*
 * Holds a part modifier attribute's name and a copy of its example values. A single example that
 * reads as a boolean, in any letter case, is widened to both choices.
 */
using System;
using System.Collections.Generic;

namespace ModApi.Editor.Craft.Parts
{
    public class PartModifierAttributeInfo
    {
        public PartModifierAttributeInfo(string name, IEnumerable<string> exampleValues)
        {
            Name = name;
            ExampleValues = new List<string>(exampleValues);
            if(ExampleValues.Count == 1)
            {
                // Compares lower-cased text, so "TRUE" or "false" on its own becomes the list
                // "False", "True" as bool.ToString writes them.
                if(ExampleValues[0].ToLower() == false.ToString().ToLower()
                    || ExampleValues[0].ToLower() == true.ToString().ToLower())
                {
                    ExampleValues = new List<string>(){ false.ToString(), true.ToString() };
                }
            }
        }

        public List<string> ExampleValues { get; private set; }
        public string Name { get; private set; }
    }
}
