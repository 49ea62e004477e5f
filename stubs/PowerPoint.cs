// Stand-in for Microsoft Office's PowerPoint automation library and its MsoTriState: only the
// members that OfficeToPDFConverter calls; the export hands the deck to LibreOffice.
using Microsoft.Office.Core;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse, msoTrue }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType { ppFixedFormatTypePDF }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            return new Presentation(FileName);
        }
    }

    public class Presentation
    {
        private readonly string _path;

        public Presentation(string path)
        {
            _path = path;
        }

        public void ExportAsFixedFormat2(string Path, PpFixedFormatType FixedFormatType)
        {
            Stubs.LibreOffice.ExportPdf(_path, Path);
        }

        public void Close()
        {
        }
    }
}
