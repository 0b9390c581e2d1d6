using System;
using System.IO;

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
    }
}
