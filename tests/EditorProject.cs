using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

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

        /// <summary>
        /// The menu path of a MenuItems method, read from its [MenuItem] attribute.
        /// </summary>
        public static string MenuPath(string method) =>
            typeof(ModApi.Editor.MenuItems).GetMethod(method).GetCustomAttribute<UnityEditor.MenuItem>().menuItem;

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

        /// <summary>
        /// Runs the host like <see cref="Run"/> and checks that every step succeeded.
        /// </summary>
        public string RunChecked(params string[] steps)
        {
            string output = Run(steps).Replace("\r\n", "\n");
            Assert.True(ExitCode == 0, output);
            return output;
        }

        /// <summary>
        /// Runs editor code in this process in the project's folder (a new editor session) and returns what it printed.
        /// </summary>
        public string InProcess(Action action)
        {
            string directory = Environment.CurrentDirectory;
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            try
            {
                Environment.CurrentDirectory = Root;
                UnityEditor.EditorHostInput.BeginSession();
                Console.SetOut(printed);
                action();
            }
            finally
            {
                Console.SetOut(console);
                Environment.CurrentDirectory = directory;
            }

            return printed.ToString();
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
