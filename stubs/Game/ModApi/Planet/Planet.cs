// Stand-in for the game's API assembly (ModApi): planet terrain, biomes and solar systems.
namespace ModApi.Planet
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using ModApi.Planet.Modifiers;
    using UnityEngine;

    /// <summary>
    /// A biome of a planet; its modifiers are its children.
    /// </summary>
    public class PlanetBiome : MonoBehaviour
    {
    }

    /// <summary>
    /// The terrain data of a planet; its first child holds the biomes, its modifiers are in its children.
    /// </summary>
    public class PlanetTerrainDataScript : MonoBehaviour
    {
        [SerializeField]
        private PlanetModifierRandomizationFlags _randomizationOptions = PlanetModifierRandomizationFlags.All;

        [SerializeField]
        private List<PlanetModifier> _randomizationIgnoreList = new List<PlanetModifier>();

        /// <summary>
        /// Gets the modifiers left unchanged when the planet is randomized.
        /// </summary>
        public List<PlanetModifier> RandomizationIgnoreList
        {
            get { return this._randomizationIgnoreList; }
        }

        /// <summary>
        /// Gets what is randomized when the planet is randomized.
        /// </summary>
        public PlanetModifierRandomizationFlags RandomizationOptions
        {
            get { return this._randomizationOptions; }
        }
    }

    /// <summary>
    /// A solar system: its name, description and celestial bodies. Saved as
    /// &lt;SolarSystem name description&gt;&lt;CelestialBody name parent radius orbitRadius/&gt;...
    /// </summary>
    public class SolarSystemDataScript : MonoBehaviour
    {
        [SerializeField]
        private string _name = "New Solar System";

        [SerializeField]
        private string _description = string.Empty;

        [SerializeField]
        private List<CelestialBodyData> _celestialBodies = new List<CelestialBodyData>();

        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Sets up the solar system on the game object from its XML. The name, when given, replaces the XML's name.
        /// With <paramref name="replaceExisting"/>, an existing solar system on the object is overwritten; otherwise
        /// a second one is added.
        /// </summary>
        public static SolarSystemDataScript CreateFromXml(XElement solarSystemXml, GameObject gameObject, string name, bool replaceExisting)
        {
            SolarSystemDataScript script = replaceExisting ? gameObject.GetComponent<SolarSystemDataScript>() : null;
            if (script == null)
            {
                script = gameObject.AddComponent<SolarSystemDataScript>();
            }

            script._name = name ?? (string)solarSystemXml.Attribute("name") ?? string.Empty;
            script._description = (string)solarSystemXml.Attribute("description") ?? string.Empty;
            script._celestialBodies = solarSystemXml.Elements("CelestialBody").Select(x => new CelestialBodyData
            {
                Name = (string)x.Attribute("name"),
                Parent = (string)x.Attribute("parent"),
                Radius = (double?)x.Attribute("radius") ?? 0,
                OrbitRadius = (double?)x.Attribute("orbitRadius") ?? 0
            }).ToList();
            return script;
        }

        /// <summary>
        /// Writes the solar system into the &lt;SolarSystem&gt; element.
        /// </summary>
        public void Save(XElement solarSystemElement)
        {
            solarSystemElement.SetAttributeValue("name", this._name);
            solarSystemElement.SetAttributeValue("description", this._description);
            foreach (CelestialBodyData body in this._celestialBodies)
            {
                solarSystemElement.Add(new XElement(
                    "CelestialBody",
                    new XAttribute("name", body.Name ?? string.Empty),
                    string.IsNullOrEmpty(body.Parent) ? null : new XAttribute("parent", body.Parent),
                    new XAttribute("radius", body.Radius.ToString(CultureInfo.InvariantCulture)),
                    new XAttribute("orbitRadius", body.OrbitRadius.ToString(CultureInfo.InvariantCulture))));
            }
        }

        /// <summary>
        /// A celestial body of the solar system, orbiting its parent body.
        /// </summary>
        [Serializable]
        public class CelestialBodyData
        {
            public string Name;
            public string Parent;
            public double Radius;
            public double OrbitRadius;
        }
    }
}
