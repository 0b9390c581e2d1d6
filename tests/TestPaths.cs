using System;
using System.IO;
using Xunit;

// Tests that call the editor code in this process change the working directory, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestPaths
    {
        /// <summary>
        /// The folder holding ModTools.sln, found upwards from the test assembly.
        /// </summary>
        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "ModTools.sln")))
                {
                    dir = dir.Parent;
                }

                return dir.FullName;
            }
        }

        /// <summary>
        /// The built test mod's own script assembly (tests/ModScripts), for a project's Library/ScriptAssemblies/.
        /// </summary>
        public static string ModScriptsAssembly
        {
            get
            {
                var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
                return Path.Combine(RepositoryRoot, "tests", "ModScripts", "bin", configuration, "net10.0", "TestModScripts.dll");
            }
        }
    }
}
