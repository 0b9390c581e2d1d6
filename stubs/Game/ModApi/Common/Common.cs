// Stand-in for the game's API assembly (ModApi): common value types and inspector attributes.
namespace ModApi.Common
{
    using System;
    using ModApi.Core;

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
    /// The running game (used by the generated mod scripts and the mod manifest).
    /// </summary>
    public class Game
    {
        private static Game _instance;

        /// <summary>
        /// Gets the game instance.
        /// </summary>
        public static Game Instance
        {
            get { return _instance ?? (_instance = new Game()); }
        }

        /// <summary>
        /// Gets the version of the game the mod is built against.
        /// </summary>
        public static string Version
        {
            get { return typeof(Game).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Gets the game settings.
        /// </summary>
        public GameSettings Settings { get; } = new GameSettings();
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
    using ModApi.Settings.Core;

    /// <summary>
    /// The game's settings, including the categories registered by mods.
    /// </summary>
    public class GameSettings
    {
        public SettingsCategoryCollection ModSettings { get; } = new SettingsCategoryCollection();
    }
}

namespace ModApi.Settings.Core
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A named group of settings; one instance per category type.
    /// </summary>
    public abstract class SettingsCategory<T> where T : SettingsCategory<T>
    {
        protected SettingsCategory(string categoryName)
        {
            this.CategoryName = categoryName;
        }

        public string CategoryName { get; }

        internal void Initialize()
        {
            this.InitializeSettings();
        }

        protected abstract void InitializeSettings();
    }

    /// <summary>
    /// The settings categories, created and initialized on first request.
    /// </summary>
    public class SettingsCategoryCollection
    {
        private readonly Dictionary<Type, object> _categories = new Dictionary<Type, object>();

        public T GetCategory<T>() where T : SettingsCategory<T>
        {
            if (!this._categories.TryGetValue(typeof(T), out object category))
            {
                var created = (T)Activator.CreateInstance(typeof(T), true);
                created.Initialize();
                this._categories[typeof(T)] = category = created;
            }

            return (T)category;
        }
    }
}

namespace ModApi.Mods
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base class of a mod's main class; one instance per mod type.
    /// </summary>
    public abstract class GameMod
    {
        private static readonly Dictionary<Type, GameMod> _instances = new Dictionary<Type, GameMod>();

        protected GameMod()
        {
            _instances[this.GetType()] = this;
        }

        protected static T GetModInstance<T>() where T : GameMod
        {
            return _instances.TryGetValue(typeof(T), out GameMod mod) ? (T)mod : (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}

namespace ModApi.GameLoop.Interfaces
{
    /// <summary>
    /// Implemented by part modifier scripts that update once per frame.
    /// </summary>
    public interface IFrameUpdate
    {
        void FrameUpdate(float deltaTime);
    }
}
