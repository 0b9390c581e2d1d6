// Stand-in for the game's API assembly (ModApi): the project, game and utility entry points the editor code calls.
namespace ModApi
{
    using System.IO;
    using System.Reflection;
    using UnityEngine;

    /// <summary>
    /// The Unity project the editor runs in.
    /// </summary>
    public static class Project
    {
        private static Assembly _mainAssembly;

        /// <summary>
        /// Gets a value indicating whether the working project is a mod project (it holds the mod tools).
        /// </summary>
        public static bool IsEditorModProject
        {
            get { return Directory.Exists("Assets/ModTools"); }
        }

        /// <summary>
        /// Gets the game's main assembly, which holds the stock part modifiers.
        /// </summary>
        public static Assembly MainAssembly
        {
            get { return _mainAssembly ?? (_mainAssembly = Assembly.Load("Assembly-CSharp")); }
        }
    }

    /// <summary>
    /// The game. Only its type is used, to find the API assembly.
    /// </summary>
    public class Game
    {
    }

    /// <summary>
    /// Miscellaneous helpers.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Compares two vectors component by component within the tolerance.
        /// </summary>
        public static bool CompareVector3s(Vector3 a, Vector3 b, float tolerance)
        {
            return System.Math.Abs(a.x - b.x) <= tolerance
                && System.Math.Abs(a.y - b.y) <= tolerance
                && System.Math.Abs(a.z - b.z) <= tolerance;
        }
    }
}
