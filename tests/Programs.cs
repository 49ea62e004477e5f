/*
 * Helpers start the built programs with mono in a chosen working folder and HOME, and collect
 * their exit code and output. They also create unique temporary folders, copy sample documents
 * from the data folder next to the test build, and extract a PDF's text with pdftotext.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>Runs the built programs under mono, as the README starts them, and reads their PDFs.</summary>
    internal static class Programs
    {
        /// <summary>
        /// The test build folder; it holds the program executables and the data folder of samples.
        /// </summary>
        public static readonly string BinDir = AppContext.BaseDirectory;

        public static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Copies a sample from tests/data into dir and returns its path.</summary>
        public static string Sample(string dir, string name)
        {
            var path = Path.Combine(dir, name);
            File.Copy(Path.Combine(BinDir, "data", name), path);
            return path;
        }

        public static (int Exit, string Output) Run(string exe, string workDir, string home, params string[] args)
        {
            // Each argument, the executable included, is wrapped in double quotes so paths with
            // spaces stay whole.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Lets Mono map Windows-style backslashes and names that differ in case onto the file
            // system.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Mono keeps HKEY_CURRENT_USER under $HOME/.mono/registry.
            start.EnvironmentVariables["HOME"] = home;
            using (var process = Process.Start(start))
            {
                // Stderr is read in the background while stdout is read to the end, so neither
                // pipe can fill and block the child; the result puts stdout first, then stderr.
                var errors = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output + errors.Result);
            }
        }

        public static string PdfText(string pdf)
        {
            // The "-" argument makes pdftotext write the text to stdout.
            var start = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                return process.StandardOutput.ReadToEnd();
            }
        }
    }
}
