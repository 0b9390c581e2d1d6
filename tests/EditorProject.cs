using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// A temporary Unity project folder that the example editor host runs in, one editor session a Run.
    /// </summary>
    public sealed class EditorProject : IDisposable
    {
        public EditorProject(bool modProject = true)
        {
            Root = Path.Combine(Path.GetTempPath(), "modtools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Root, "Assets"));
            if (modProject)
            {
                Directory.CreateDirectory(Path.Combine(Root, "Assets", "ModTools"));
            }
        }

        public string Root { get; }

        public string Output { get; private set; }

        public int ExitCode { get; private set; }

        public string PathOf(string relativePath) => Path.Combine(Root, relativePath);

        public bool Exists(string relativePath) => File.Exists(PathOf(relativePath)) || Directory.Exists(PathOf(relativePath));

        public string Read(string relativePath) => File.ReadAllText(PathOf(relativePath));

        public void Write(string relativePath, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(relativePath)));
            File.WriteAllText(PathOf(relativePath), text);
        }

        public void Write(string relativePath, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(relativePath)));
            File.WriteAllBytes(PathOf(relativePath), bytes);
        }

        /// <summary>
        /// Runs the host with the steps in this folder and returns its printout (standard output and error).
        /// </summary>
        public string Run(params string[] steps)
        {
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var host = Path.Combine(TestPaths.RepositoryRoot, "example", "EditorHost", "bin", configuration, "net10.0", "EditorHost.dll");
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Root, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(host);
            foreach (var step in steps)
            {
                start.ArgumentList.Add(step);
            }

            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            Output = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            ExitCode = process.ExitCode;
            return Output;
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
