// Part of the stand-ins for Microsoft Office and Hancom Office: both hand documents to LibreOffice.
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Stubs
{
    public static class LibreOffice
    {
        /// <summary>Writes source as a PDF at target; throws, as Office does, when none is written.</summary>
        public static void ExportPdf(string source, string target)
        {
            if (!Convert(source, target, "pdf"))
            {
                throw new COMException("Export failed: " + source);
            }
        }

        /// <summary>
        /// Converts source to the given format with headless LibreOffice and puts the result at
        /// target, replacing a file there. Each call has its own profile, so calls can run side by side.
        /// </summary>
        public static bool Convert(string source, string target, string format)
        {
            var work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var start = new ProcessStartInfo("soffice", $"-env:UserInstallation=file://{work}/profile --headless --convert-to {format} --outdir \"{work}\" \"{source}\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                using (var process = Process.Start(start))
                {
                    var errors = process.StandardError.ReadToEndAsync();
                    process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    errors.Wait();
                }
                var written = Path.Combine(work, Path.GetFileNameWithoutExtension(source) + "." + format);
                if (!File.Exists(written))
                {
                    return false;
                }
                File.Copy(written, target, true);
                return true;
            }
            finally
            {
                if (Directory.Exists(work))
                {
                    Directory.Delete(work, true);
                }
            }
        }
    }
}
