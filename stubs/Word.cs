// Stand-in for Microsoft Office's Word automation library: only the members that
// OfficeToPDFConverter calls; the export hands the document to LibreOffice.

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint }
    public enum WdExportRange { wdExportAllDocument }
    public enum WdExportItem { wdExportDocumentContent }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks }
    public enum WdSaveOptions { wdDoNotSaveChanges }

    public class Application
    {
        public bool Visible { get; set; }

        public Documents Documents { get; } = new Documents();

        public void Quit(object SaveChanges, object OriginalFormat, object RouteDocument)
        {
        }
    }

    public class Documents
    {
        public Document Open(object FileName, object ReadOnly, object Visible)
        {
            return new Document((string)FileName);
        }
    }

    public class Document
    {
        private readonly string _path;

        public Document(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Every argument except the output name is ignored here, and LibreOffice always writes the
        /// whole document, unlike Word, which applies the range, bookmark and other export options.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item,
            bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags,
            bool BitmapMissingFonts, bool UseISO19005_1, object FixedFormatExtClassPtr)
        {
            Stubs.LibreOffice.ExportPdf(_path, OutputFileName);
        }

        public void Close(object SaveChanges)
        {
        }
    }
}
