/*
 * These tests run HwpToPdfConverter.exe under mono, with HOME pointed at a temporary folder that
 * stands for the user's registry and profile. Each test builds a working folder with plain-text
 * documents, runs the program from the build folder or from a copy with its own config.json, and
 * then reads the resulting files or the console output. The registry check looks at Mono's files
 * for the HKCU modules key, and the PDF checks search the text that pdftotext extracts.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class HwpToPdfConverterTests
    {
        /// <summary>
        /// The module file the program registers; CopyProgram can leave it out to trigger the "Not
        /// found module" report.
        /// </summary>
        private const string DllName = "FilePathChecker.dll";

        /// <summary>A home whose Mono registry holds HKCU\SOFTWARE\HNC, as an installed Hancom Office leaves it.</summary>
        private static string InstalledHome()
        {
            var home = Programs.NewDir();
            // Creating this folder under Mono's registry tree is enough for the HNC key to exist,
            // while the Modules subkey is left for the program to add.
            Directory.CreateDirectory(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "hnc"));
            return home;
        }

        private static string RegisteredModules(string home)
        {
            // Mono's values file for the HwpAutomation Modules key; tests search it for the
            // module's full path.
            return File.ReadAllText(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "hnc", "hwpautomation", "modules", "values.xml"));
        }

        /// <summary>A copy of the program's folder, with config.json as given (none when null) and without the module when asked.</summary>
        private static string CopyProgram(string config, bool withModule = true)
        {
            var dir = Programs.NewDir();
            foreach (var file in Directory.GetFiles(Programs.BinDir))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            // Removes the config.json copied from the build folder, so only the given text
            // applies, or no file at all when config is null.
            File.Delete(Path.Combine(dir, "config.json"));
            if (config != null)
            {
                File.WriteAllText(Path.Combine(dir, "config.json"), config);
            }
            if (!withModule)
            {
                File.Delete(Path.Combine(dir, DllName));
            }
            return dir;
        }

        private static string Run(string programDir, string dir, string home, params string[] args)
        {
            // Only the combined output is kept; this helper ignores the exit code.
            return Programs.Run(Path.Combine(programDir, "HwpToPdfConverter.exe"), dir, home, args).Output;
        }

        private static string Document(string dir, string name)
        {
            // The file holds a plain-text phrase, not a real Hancom document, and the assertions
            // look only for that phrase in what gets written.
            File.WriteAllText(Path.Combine(dir, name), "Hancom sample text");
            return name;
        }

        [Fact]
        public void HwpAndHwpxBecomePdfsAndModuleIsRegistered()
        {
            var dir = Programs.NewDir();
            var home = InstalledHome();
            var gone = CopyProgram("{\"OutputType\": \"pdf\"}");
            Run(gone, dir, home, Document(dir, "b.hwpx"));
            Assert.Contains(Path.Combine(gone, DllName), RegisteredModules(home));
            // Deleting the copy leaves the registry naming a module that is gone; the next run
            // from BinDir must register its own path, which is what the assertion below checks.
            Directory.Delete(gone, true);

            Run(Programs.BinDir, dir, home, Document(dir, "a.hwp"));

            Assert.Contains(Path.Combine(Programs.BinDir, DllName), RegisteredModules(home));
            Assert.Contains("Hancom sample text", Programs.PdfText(Path.Combine(dir, "a.pdf")));
            Assert.Contains("Hancom sample text", Programs.PdfText(Path.Combine(dir, "b.pdf")));
        }

        [Fact]
        public void ExplicitTargetsAreWritten()
        {
            var dir = Programs.NewDir();
            var home = InstalledHome();
            var source = Document(dir, "a.hwp");

            Run(Programs.BinDir, dir, home, source, "out.pdf");
            // The sub folder does not exist yet, so this also checks that a missing target folder
            // is created.
            Run(Programs.BinDir, dir, home, source, "sub/out.pdf");

            Assert.Contains("Hancom sample text", Programs.PdfText(Path.Combine(dir, "out.pdf")));
            Assert.Contains("Hancom sample text", Programs.PdfText(Path.Combine(dir, "sub", "out.pdf")));
        }

        [Fact]
        public void ConfigDecidesOverwriteAndOutputType()
        {
            var dir = Programs.NewDir();
            var home = InstalledHome();
            var source = Document(dir, "a.hwp");
            var target = Path.Combine(dir, "a.pdf");
            File.WriteAllText(target, "old");

            // The config.json in the build folder does not allow overwriting, so an existing a.pdf
            // makes the program refuse.
            Assert.Contains("a.pdf is already exist. Delete or OverwriteOption set true in config.json.", Run(Programs.BinDir, dir, home, source));
            Run(CopyProgram("{\"OutputType\": \"PDF\", \"TargetOverWrite\": true}"), dir, home, source);
            // An upper-case "PDF" type leaves a.pdf untouched, while the lower-case run below
            // replaces it.
            Assert.Equal("old", File.ReadAllText(target));

            Run(CopyProgram("{\"OutputType\": \"pdf\", \"TargetOverWrite\": true}"), dir, home, source);
            Assert.Contains("Hancom sample text", Programs.PdfText(target));

            // Overwrite replaces the target of the configured type, written in that type.
            var docx = Path.Combine(dir, "a.docx");
            File.WriteAllText(docx, "old");
            Run(CopyProgram("{\"OutputType\": \"docx\", \"TargetOverWrite\": true}"), dir, home, source);
            // A docx is a zip archive whose entry names are stored uncompressed, so this name can
            // be found in its raw bytes read as text.
            Assert.Contains("word/document.xml", File.ReadAllText(docx));
        }

        [Fact]
        public void WithoutConfigDefaultsApply()
        {
            var dir = Programs.NewDir();
            var source = Document(dir, "a.hwp");
            File.WriteAllText(Path.Combine(dir, "a.pdf"), "old");

            // The default output type writes a.docx and leaves the existing a.pdf alone.
            Run(CopyProgram(null), dir, InstalledHome(), source);

            // With no config the output type falls back to docx.
            Assert.Contains("word/document.xml", File.ReadAllText(Path.Combine(dir, "a.docx")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "a.pdf")));
        }

        [Fact]
        public void MistakesAreReported()
        {
            var dir = Programs.NewDir();
            var home = InstalledHome();
            var source = Document(dir, "a.hwp");

            Assert.Contains("arg[0]", Run(Programs.BinDir, dir, home));
            var missing = Programs.Run(Path.Combine(Programs.BinDir, "HwpToPdfConverter.exe"), dir, home, "missing.hwp");
            Assert.Contains("파일이 존재하지 않습니다. : missing.hwp", missing.Output);
            Assert.NotEqual(0, missing.Exit);
            // A fresh home has no HNC registry key.
            Assert.Contains("Not installed HNC", Run(Programs.BinDir, dir, Programs.NewDir(), source));
            Assert.Contains("Not found module : ", Run(CopyProgram(null, withModule: false), dir, home, source));
            Assert.Contains("Not supported file type : a.txt", Run(Programs.BinDir, dir, home, Document(dir, "a.txt")));
            // An output type the conversion cannot produce must report failure and exit nonzero.
            var failed = Programs.Run(Path.Combine(CopyProgram("{\"OutputType\": \"csv\"}"), "HwpToPdfConverter.exe"), dir, home, source);
            Assert.Contains("변환 실패", failed.Output);
            Assert.NotEqual(0, failed.Exit);
        }
    }
}
