using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dorteria.ModTools.Editor
{
    /// <summary>
    /// Finds the project's own compiled script assemblies, which Unity loads from the project's
    /// Library/ScriptAssemblies folder. The game's and the tools' assemblies are never among them.
    /// </summary>
    public static class ProjectAssemblies
    {
        private const string ScriptAssembliesFolder = "Library/ScriptAssemblies";

        /// <summary>
        /// Gets the types in the project's own assemblies that derive from <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The base type.</typeparam>
        /// <param name="includeAbstract">if set to <c>false</c>, abstract types, interfaces and open
        /// generic types are left out, so every type returned can be instantiated or added.</param>
        /// <returns>A new list, which the caller may change.</returns>
        public static List<Type> GetTypes<T>(bool includeAbstract)
        {
            return GetAssemblies()
                .SelectMany(x => GetLoadableTypes(x))
                .Where(x => x != typeof(T) && typeof(T).IsAssignableFrom(x))
                .Where(x => includeAbstract || (!x.IsAbstract && !x.ContainsGenericParameters))
                .ToList();
        }

        /// <summary>
        /// Gets the loaded assemblies whose file lies in the project's script assemblies folder,
        /// ordered by name.
        /// </summary>
        internal static List<Assembly> GetAssemblies()
        {
            // The working directory is the project root, as in the Unity editor.
            string folder = Path.GetFullPath(ScriptAssembliesFolder);
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsDynamic && !string.IsNullOrEmpty(x.Location))
                .Where(x => string.Equals(Path.GetDirectoryName(Path.GetFullPath(x.Location)), folder, StringComparison.OrdinalIgnoreCase))
                .OrderBy(x => x.GetName().Name, StringComparer.Ordinal)
                .ToList();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // An assembly with a missing reference still yields the types that did load.
                return ex.Types.Where(x => x != null);
            }
        }
    }
}
