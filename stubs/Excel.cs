// Stand-in for Microsoft Office's Excel automation library: only the members that
// OfficeToPDFConverter calls; the export hands the workbook to LibreOffice.

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF }

    public class Application
    {
        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly)
        {
            return new Workbook(Filename);
        }
    }

    public class Workbook
    {
        private readonly string _path;

        public Workbook(string path)
        {
            _path = path;
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, string Filename, object Quality, object IncludeDocProperties)
        {
            Stubs.LibreOffice.ExportPdf(_path, Filename);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
        }
    }
}
