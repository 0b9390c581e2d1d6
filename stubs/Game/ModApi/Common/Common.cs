// Stand-in for the game's API assembly (ModApi): common value types and inspector attributes.
namespace ModApi.Common
{
    using System;

    /// <summary>
    /// A serializable range of two floats.
    /// </summary>
    [Serializable]
    public struct MinMaxValue
    {
        public float MinValue;
        public float MaxValue;

        public MinMaxValue(float minValue, float maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }
    }

    /// <summary>
    /// The running game (used by the mod manifest).
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Gets the version of the game the mod is built against.
        /// </summary>
        public static string Version
        {
            get { return typeof(Game).Assembly.GetName().Version.ToString(); }
        }
    }
}

namespace ModApi.Common.Attributes
{
    using UnityEngine;

    /// <summary>
    /// Limits a <see cref="ModApi.Common.MinMaxValue"/> field to a range and draws it as a slider.
    /// </summary>
    public class MinMaxValueAttribute : PropertyAttribute
    {
        public MinMaxValueAttribute(float minValue, float maxValue)
        {
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        public float MinValue { get; }

        public float MaxValue { get; }
    }

    /// <summary>
    /// Shows a field in the inspector without letting it be edited.
    /// </summary>
    public class ReadOnlyInInspectorAttribute : PropertyAttribute
    {
    }
}

namespace ModApi.Core
{
    /// <summary>
    /// The game's settings.
    /// </summary>
    public class GameSettings
    {
    }
}
