// Stand-in for the game's API assembly (ModApi): the planet studio and its celestial body designer.
namespace ModApi.PlanetStudio
{
    using UnityEngine;

    /// <summary>
    /// Designs a celestial body and shows it.
    /// </summary>
    public interface ICelestialBodyDesigner
    {
        /// <summary>
        /// Gets a value indicating whether the body is regenerated after a modifier is randomized.
        /// </summary>
        bool RegenOnRandomize { get; }

        /// <summary>
        /// Regenerates and shows the celestial body.
        /// </summary>
        CelestialBodyViewResult ViewCelestialBody(bool resetCamera, bool forceFullRegeneration);
    }

    /// <summary>
    /// The planet studio. In the editor it has one designer that regenerates on request and counts it.
    /// </summary>
    public class PlanetStudioBase
    {
        public static PlanetStudioBase Instance { get; } = new PlanetStudioBase();

        /// <summary>
        /// Gets the open designer; null when none is open.
        /// </summary>
        public ICelestialBodyDesigner CelestialBodyDesigner { get; } = new DefaultCelestialBodyDesigner();
    }

    /// <summary>
    /// The designer of the editor: it records each regeneration.
    /// </summary>
    public class DefaultCelestialBodyDesigner : ICelestialBodyDesigner
    {
        public bool RegenOnRandomize { get; } = true;

        /// <summary>
        /// Gets the number of regenerations so far.
        /// </summary>
        public int ViewCount { get; private set; }

        /// <inheritdoc />
        public CelestialBodyViewResult ViewCelestialBody(bool resetCamera, bool forceFullRegeneration)
        {
            this.ViewCount++;
            return new CelestialBodyViewResult(string.Format("Celestial body regenerated ({0}).", this.ViewCount));
        }
    }

    /// <summary>
    /// The outcome of showing a celestial body.
    /// </summary>
    public class CelestialBodyViewResult
    {
        public CelestialBodyViewResult(string message)
        {
            this.Message = message;
        }

        public string Message { get; }

        /// <summary>
        /// Writes the outcome to the log.
        /// </summary>
        public void Log()
        {
            Debug.Log(this.Message);
        }
    }
}
