/*
 * Runs the ClipboardImage program as a child process and checks only its exit code. It should
 * return 1 for a PNG that was just written to disk, and 0 when it gets no argument or a path that
 * does not exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    public class ClipboardImageTests
    {
        // A 2x2 red PNG.
        private const string SmallPng = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==";

        private static int Run(params string[] args)
        {
            // For a base directory such as .../bin/Debug/net10.0/, trimming the trailing separator
            // makes net10.0 the last segment. Its parent's name, Debug, then picks the program's
            // build of the same configuration.
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var exe = Path.Combine(TestPaths.RepositoryRoot, "001_ClipboardImage", "bin", configuration, "net48", "ClipboardImage.exe");
            // xvfb-run -a finds a free display number so the program has a display to run against,
            // and mono runs the net48 build.
            var start = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { "-a", "mono", exe })
            {
                start.ArgumentList.Add(arg);
            }

            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }

            using var process = Process.Start(start);
            process.StandardOutput.ReadToEnd();
            process.StandardError.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }

        [Fact]
        public void PutsImageOnClipboardAndReturnsOne()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.WriteAllBytes(file, Convert.FromBase64String(SmallPng));
            try
            {
                Assert.Equal(1, Run(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void WrongArgumentCountOrMissingFileReturnsZero()
        {
            Assert.Equal(0, Run());
            Assert.Equal(0, Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png")));
        }
    }
}
