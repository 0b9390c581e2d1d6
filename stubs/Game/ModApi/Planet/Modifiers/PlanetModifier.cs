// Stand-in for the game's API assembly (ModApi): planet modifiers, their pass types and randomization.
namespace ModApi.Planet.Modifiers
{
    using System;
    using UnityEngine;

    /// <summary>
    /// What a planet modifier changes when randomized.
    /// </summary>
    [Flags]
    public enum PlanetModifierRandomizationFlags
    {
        None = 0,
        RandomSeed = 1,
        Settings = 2,
        All = RandomSeed | Settings
    }

    /// <summary>
    /// The pass of planet generation a vertex data modifier runs in.
    /// </summary>
    public enum VertexDataPlanetModifierPassType
    {
        Height,
        Color,
        Biome,
        Data
    }

    /// <summary>
    /// A component that takes part in generating a planet.
    /// </summary>
    public abstract class PlanetModifier : MonoBehaviour
    {
        /// <summary>
        /// Gets a value indicating whether the modifier can be randomized.
        /// </summary>
        public virtual bool SupportsRandomization
        {
            get { return false; }
        }

        /// <summary>
        /// Randomizes the modifier's settings as the flags allow.
        /// </summary>
        public virtual void Randomize(PlanetModifierRandomizationFlags flags)
        {
        }
    }
}
