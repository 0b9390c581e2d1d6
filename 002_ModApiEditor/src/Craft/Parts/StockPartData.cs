/*
 * Reads the stock part definitions from an XML file and answers editor queries over the
 * Parts/Part/PartType tree. The PartXml getter loads the document on first use and caches it, so
 * all queries share one tree. A missing or unparsable file yields an empty Parts root instead,
 * which is cached too, after which queries return empty lists or null. Several queries find the
 * first PartType by id, then step up to its parent Part to read sibling sections.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace ModApi.Editor.Craft.Parts
{
    internal static class StockPartData
    {
        private static XDocument _partXml;

        public static XDocument PartXml
        {
            get
            {
                if (_partXml == null)
                {
                    _partXml = LoadStockPartXml();
                }
                return _partXml;
            }
        }

        /// <summary>
        /// Returns the name of each DesignerPart under the Part that owns the first PartType with
        /// this id. An unknown id gives an empty list, and a DesignerPart without a name gives a
        /// null entry.
        /// </summary>
        public static List<string> GetDesignerParts(string partTypeId)
        {
            var partTypeXml = PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .FirstOrDefault(x => partTypeId == (string)x.Attribute("id"));

            if (partTypeXml == null)
            {
                return new List<string>(0);
            }
            return partTypeXml.Parent
                .Elements("DesignerParts")
                .Elements("DesignerPart")
                .Select(x => (string)x.Attribute("name"))
                .ToList();
        }

        /// <summary>
        /// Gathers the attributes of every modifier element named modifierName in any part type,
        /// grouped by attribute name with distinct values, sorted by name. For example, two
        /// matching elements with mass="1" and mass="2" give one entry, mass, with values 1 and 2.
        /// </summary>
        public static List<PartModifierAttributeInfo> GetModifierAttributeInfo(string modifierName)
        {

            return PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .Elements("Modifiers")
                .Elements()
                .Where(x => x.Name.LocalName == modifierName)
                .Attributes()
                .GroupBy(x => x.Name.LocalName)
                .Select(x => new PartModifierAttributeInfo(x.Key, x.Select(y => y.Value).Distinct()))
                .OrderBy(x => x.Name)
                .ToList();
        }

        /// <summary>
        /// No Distinct is applied, so a modifier used by several part types appears once per use.
        /// </summary>
        public static List<string> GetModifierNames()
        {
            return PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .Elements("Modifiers")
                .Elements()
                .Select(x => x.Name.LocalName)
                .OrderBy(x => x)
                .ToList();
        }

        /// <summary>
        /// A part is kept only if every DesignerParts child has showInDesigner set to true; a
        /// missing or false attribute excludes it. A part with no DesignerParts passes, since All
        /// over an empty sequence is true.
        /// </summary>
        public static List<string> GetPartNames()
        {
            return PartXml.Elements("Parts")
                .Elements("Part")
                .Where(x => x.Elements("DesignerParts")
                    .All(y => (bool?)y.Attribute("showInDesigner") == true))
                .Select(x => (string)x.Attribute("name"))
                .ToList();
        }

        /// <summary>
        /// Casting a missing subpartIndex to int throws, so every SubpartStyles under the matched
        /// part needs that attribute.
        /// </summary>
        public static List<(string id, string name)> GetPartStyles(string partTypeId, int subpartIndex)
        {
            var partTypeXml = PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .FirstOrDefault(x => partTypeId == (string)x.Attribute("id"));
            if (partTypeXml == null)
            {
                return new List<(string id, string name)>(0);
            }

            return partTypeXml.Parent
                .Elements("PartStyles")
                .Elements("SubpartStyles")
                .Where(x => subpartIndex == (int)x.Attribute("subpartIndex"))
                .Elements("Style")
                .Select(x => ((string)x.Attribute("id"), (string)x.Attribute("displayName")))
                .ToList();
        }

        public static List<(string id, string name, XElement partTypeXml)> GetPartTypes()
        {
            return PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .Select(x => ((string)x.Attribute("id"), (string)x.Attribute("name"), x))
                .ToList();
        }

        public static XElement GetPartXmlByName(string partName)
        {
            return PartXml.Elements("Parts")
                .Elements("Part")
                .FirstOrDefault(x => (string)x.Attribute("name") == partName);
        }

        public static XElement GetPartXmlByPartTypeId(string partTypeId)
        {
            // Returns the owning Part element, or null through ?. when no PartType matches.
            return PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .FirstOrDefault(x => partTypeId == (string)x.Attribute("id"))?.Parent;
        }

        public static List<(int index, string xmlName, string name)> GetSubparts(string partTypeId)
        {
            // Unlike the other id lookups, this reads every PartType with the id, not just the
            // first; a missing index attribute throws on the int cast.
            return PartXml.Elements("Parts")
                .Elements("Part")
                .Elements("PartType")
                .Where(x => partTypeId == (string)x.Attribute("id"))
                .Elements("SubpartTypes")
                .Elements("SubpartType")
                .Select(x => ((int)x.Attribute("index"), (string)x.Attribute("xmlName"), (string)x.Attribute("displayName")))
                .ToList();
        }

        private static XDocument LoadStockPartXml()
        {
            var partsXml = new FileInfo("Assets/ModTools/Parts/Parts.xml");
            if (!partsXml.Exists)
            {
                Debug.LogError("Could not find the part XML for the stock parts.");
                // The empty Parts root keeps every query path valid, so callers get empty results
                // instead of errors.
                return new XDocument(new XElement("Parts"));
            }
            try
            {
                return XDocument.Load(partsXml.FullName);
            }
            catch (System.Exception e)
            {
                Debug.LogFormat("An error occurred loading the XML file for the stock parts. {0}", e);
                return new XDocument(new XElement("Parts"));
            }
        }
    }
}
