/*
 * These tests cover the Office converter in two ways: by running OfficeToPDFConverter.exe under
 * mono on sample Word, Excel and PowerPoint files, and by calling the Converter class directly.
 * The console tests check the messages and the exit code 255 on every reported mistake. The
 * library tests check how target paths are resolved, that an existing PDF is replaced and how file
 * types are matched.
 */
using System.IO;
using OfficeToPDFConverter;
using Xunit;

namespace Tests
{
    public class OfficeToPDFConverterTests
    {
        private static readonly string Exe = Path.Combine(Programs.BinDir, "OfficeToPDFConverter.exe");

        private static string Run(string dir, params string[] args)
        {
            // The working folder also serves as HOME for these runs.
            return Programs.Run(Exe, dir, dir, args).Output;
        }

        [Fact]
        public void WordFileBecomesPdfBesideIt()
        {
            var dir = Programs.NewDir();
            Programs.Sample(dir, "sample.docx");

            var output = Run(dir, "sample.docx");

            var pdf = Path.Combine(dir, "sample.pdf");
            Assert.Contains("Created : " + pdf, output);
            Assert.Contains("Word sample text", Programs.PdfText(pdf));
        }

        [Fact]
        public void ExcelFileBecomesPdfInNewTargetFolder()
        {
            var dir = Programs.NewDir();
            Programs.Sample(dir, "sample.xlsx");

            // Both out and out/sub are missing beforehand, so the program must create the whole
            // chain.
            Run(dir, "sample.xlsx", "out/sub/y.pdf");

            Assert.Contains("Excel", Programs.PdfText(Path.Combine(dir, "out", "sub", "y.pdf")));
        }

        [Fact]
        public void PowerPointFileBecomesPdf()
        {
            var dir = Programs.NewDir();
            Programs.Sample(dir, "sample.pptx");

            Run(dir, "sample.pptx");

            Assert.Contains("PowerPoint sample slide", Programs.PdfText(Path.Combine(dir, "sample.pdf")));
        }

        [Fact]
        public void MistakesAreReported()
        {
            var dir = Programs.NewDir();
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "text");

            var missing = Programs.Run(Exe, dir, dir, "missing.docx");
            Assert.Contains("Operation Error : ", missing.Output);
            // Each of the three mistakes below ends with the same exit code, 255.
            Assert.Equal(255, missing.Exit);
            var unsupported = Programs.Run(Exe, dir, dir, "notes.txt");
            Assert.Contains("Not supported file format..", unsupported.Output);
            Assert.Equal(255, unsupported.Exit);
            var usage = Programs.Run(Exe, dir, dir);
            Assert.Equal(255, usage.Exit);
            Assert.Contains("arg[0]", usage.Output);
        }

        [Fact]
        public void LibraryCallsResolveTargetAndReplaceIt()
        {
            var dir = Programs.NewDir();
            var word = Programs.Sample(dir, "sample.docx");
            var excel = Programs.Sample(dir, "sample.xlsx");
            var existing = Path.Combine(dir, "sample.pdf");
            File.WriteAllText(existing, "old");

            // With no target given, the PDF goes beside the source with the same base name and
            // replaces the existing "old" file.
            Assert.Equal(existing, Converter.WordToPDF(word));
            Assert.Contains("Word sample text", Programs.PdfText(existing));

            // A target without an extension gets ".pdf" added, and its missing "made" folder is
            // created.
            var target = Converter.ExcelToPDF(excel, Path.Combine(dir, "made", "report"));
            Assert.Equal(Path.Combine(dir, "made", "report.pdf"), target);
            Assert.Contains("Excel", Programs.PdfText(target));

            // Called directly, a missing source throws instead of printing the "Operation Error"
            // message that the executable shows.
            Assert.Throws<FileNotFoundException>(() => Converter.PPTToPDF(Path.Combine(dir, "missing.pptx")));
        }

        [Fact]
        public void IsWordFileMatchesLowerCaseWordExtensions()
        {
            Assert.True(Converter.IsWordFile("a.doc"));
            Assert.True(Converter.IsWordFile("a.docx"));
            // The extension match is case-sensitive, so upper-case names do not count as Word
            // files.
            Assert.False(Converter.IsWordFile("a.DOCX"));
            Assert.False(Converter.IsWordFile("a.xlsx"));
        }
    }
}
