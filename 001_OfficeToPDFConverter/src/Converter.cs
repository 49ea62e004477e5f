/*
 * Converts a Word, PowerPoint or Excel file to PDF by starting the matching Office application
 * through COM, opening the source, exporting it, then closing the document and quitting the
 * application. Each conversion method first passes its paths through Initialize, which checks that
 * the source exists, settles a target name ending in .pdf, removes an existing target when
 * overwriting and creates the target folder. Main reads the source and optional target from the
 * command line, builds a full target path, picks the conversion by the source extension and
 * reports the result through the console and its return code.
 */
using System;
using System.IO;
using System.Linq;

// COM 연결
using Excel = Microsoft.Office.Interop.Excel;                    // Excel COM 라이브러리
using Word = Microsoft.Office.Interop.Word;                      // Word COM 라이브러리
using PPT = Microsoft.Office.Interop.PowerPoint;                 // PowerPoint COM 라이브러리
using MsoTriState = Microsoft.Office.Core.MsoTriState;           // 관련 내용 : https://msdn.microsoft.com/en-us/library/office/ff860323.aspx
using System.Reflection;

namespace OfficeToPDFConverter
{   
    /// <summary>
    /// Holds only static conversions; each call creates its own Office application object and quits
    /// it before returning.
    /// </summary>
    public class Converter
    {
        public static string PPTToPDF(string pptPath, string pdfPath = "", bool isOverWrite = true)
        {
            var sourceFileInfo = new FileInfo(pptPath);

            // Initialize runs before PowerPoint is started, so a missing source throws
            // FileNotFoundException without launching the application.
            string targetPDF = Initialize(sourceFileInfo.FullName, pdfPath, isOverWrite);

            var AppPPT = new PPT.Application(); //객체 생성
            PPT.Presentation presentation = null;
            try
            {
                // The three flags open the presentation read-only, not as an untitled copy, and
                // without a window.
                presentation = AppPPT.Presentations.Open(sourceFileInfo.FullName, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);

                presentation.ExportAsFixedFormat2(Path: targetPDF, FixedFormatType: PPT.PpFixedFormatType.ppFixedFormatTypePDF);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // presentation stays null when Open throws, so the null-conditional call skips
                // closing and the application is still quit; the rethrown exception then reaches
                // the caller.
                presentation?.Close();
                AppPPT.Quit();
            }
            return targetPDF;
        }

        public static string ExcelToPDF(string excelPath, string pdfPath = "", bool isOverWrite = true)
        {
            var sourceFileInfo = new FileInfo(excelPath);
            string targetPDF = Initialize(sourceFileInfo.FullName, pdfPath, isOverWrite);

            // The Excel window is hidden so nothing appears on screen during the export.
            var AppExcel = new Excel.Application() { Visible = false };
            Excel.Workbook wb = null;

            try
            {
                // Opening read-only with UpdateLinks left null keeps the source workbook from
                // being changed by the export.
                wb = AppExcel.Workbooks.Open(sourceFileInfo.FullName, UpdateLinks: null, ReadOnly: true);
                wb.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, targetPDF, Quality: null, IncludeDocProperties: true);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closing with SaveChanges false discards any in-memory changes instead of writing
                // them to the source.
                wb?.Close(SaveChanges: false, Filename: "", RouteWorkbook: false);
                AppExcel.Quit();
            }

            return targetPDF;
        }

        public static string WordToPDF(string wordPath, string pdfPath = "", bool isOverWrite = true)
        {
            var sourceFileInfo = new FileInfo(wordPath);
            string targetPDF = Initialize(sourceFileInfo.FullName, pdfPath, isOverWrite);

            var AppWord = new Word.Application() { Visible = false };

            Word.Document document = null;

            try
            {
                // Opened read-only and hidden, like the Excel and PowerPoint sources.
                document = AppWord.Documents.Open(
                    FileName: sourceFileInfo.FullName
                    , ReadOnly: true
                    , Visible: false
                    );

                // With the whole-document range, the From and To values of 1 don't limit the
                // pages; they only matter for a from-to range. The export leaves out markup and
                // document properties, creates no bookmarks, and draws fonts that can't be
                // embedded as bitmaps.
                document.ExportAsFixedFormat(OutputFileName: targetPDF
                          , ExportFormat: Word.WdExportFormat.wdExportFormatPDF
                          , OpenAfterExport: false
                          , OptimizeFor: Word.WdExportOptimizeFor.wdExportOptimizeForPrint
                          , Range: Word.WdExportRange.wdExportAllDocument //wdExportAllDocument,wdExportCurrentPage, wdExportFromTo, wdExportSelection
                          , From: 1
                          , To: 1
                          , Item: Word.WdExportItem.wdExportDocumentContent //wdExportDocumentContent, wdExportDocumentWithMarkup
                          , IncludeDocProps: false
                          , KeepIRM: true
                          , CreateBookmarks: Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks
                          , DocStructureTags: true
                          , BitmapMissingFonts: true
                          , UseISO19005_1: false
                          , FixedFormatExtClassPtr: Missing.Value
                          );
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // document is null if Open failed, so only an opened document is closed, without
                // saving.
                document?.Close(SaveChanges: Word.WdSaveOptions.wdDoNotSaveChanges);
                AppWord.Quit(SaveChanges: Missing.Value, OriginalFormat: Missing.Value, RouteDocument: Missing.Value);
            }

            return targetPDF;
        }

        /// <summary>
        /// The suffix comparison is case-sensitive, so "REPORT.DOC" returns false while
        /// "report.doc" returns true.
        /// </summary>
        public static bool IsWordFile(string path)
        {
            // docx 추가
            return (path.EndsWith(".doc") || path.EndsWith(".docx"));
        }

        /// <summary>
        /// Example: source "C:\Sample\test.doc" with an empty pdfPath gives "C:\Sample\test.pdf";
        /// with overwrite on, an existing file there is deleted first.
        /// </summary>
        private static string Initialize(string sourcePath, string pdfPath, bool isOverWrite)
        {
            if (!File.Exists(sourcePath))
            {
                throw new FileNotFoundException();
            }

            string targetPDF = pdfPath;
            if (string.IsNullOrWhiteSpace(pdfPath))
            {
                targetPDF = Path.ChangeExtension(sourcePath, ".pdf");
            }

            // The suffix check ignores case, so a target ending in ".PDF" is kept. A target
            // "out\report" becomes "out\report.pdf".
            if (!targetPDF.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                targetPDF += ".pdf";                
            }

            // With overwrite off, an existing target is not removed here.
            if (isOverWrite && File.Exists(targetPDF))
            {
                File.Delete(targetPDF);
            }

            // A target with no folder part, such as "report.pdf", yields an empty directory and
            // folder creation is skipped.
            var directory = Path.GetDirectoryName(targetPDF);
            if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return targetPDF;
        }
    }

    class Program
    {
        /// <param name="args">arg[0] : 원본파일, arg[1] : target(optional)</param>
        static int Main(string[] args)
        {
            // No arguments prints usage help and fails without touching any Office application.
            if (args.Length == 0)
            {
                Console.WriteLine("Argument가 없습니다. Argument 정보 => arg[0] : 원본파일, arg[1] : target(optional)");
                Console.WriteLine("아래 실행 예제를 참고하세요");
                Console.WriteLine("  1번 예: cmd> OfficeToPDFConverter.exe C:\\Sample\\test.doc");
                Console.WriteLine("  2번 예: cmd> OfficeToPDFConverter.exe C:\\Sample\\test.doc C:\\Sample\\output\\test.pdf");
                return -1;
            }

            try
            {
                // A relative argument is resolved against the current directory, so the converters
                // always receive a full path.
                var sourcePath = new FileInfo(args[0]).FullName;
                // ElementAtOrDefault returns null when only one argument is given, which the next
                // check treats like an empty target.
                var targetpath = args.ElementAtOrDefault(1);

                if (string.IsNullOrWhiteSpace(targetpath))
                {
                    targetpath = Path.ChangeExtension(sourcePath, ".pdf");
                }
                targetpath = new FileInfo(targetpath).FullName;
                if (!Directory.Exists(Path.GetDirectoryName(targetpath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(targetpath));
                }

                var result = string.Empty;
                // Lowercasing makes the match case-insensitive, so "TEST.DOCX" goes to Word;
                // ".hwp" files are also sent to the Word conversion.
                switch (Path.GetExtension(sourcePath).ToLower())
                {
                    case ".hwp":
                    case ".doc":
                    case ".docx":
                        result = Converter.WordToPDF(sourcePath, targetpath);
                        break;
                    case ".ppt":
                    case ".pptx":
                        result = Converter.PPTToPDF(sourcePath, targetpath);
                        break;
                    case ".xls":
                    case ".xlsx":
                    case ".xlsm":
                        result = Converter.ExcelToPDF(sourcePath, targetpath);
                        break;
                    default:
                        Console.WriteLine("Not supported file format..");
                        return -1;
                }
                Console.WriteLine("Created : " + result);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing source or an Office error, prints only the
                // exception message.
                Console.WriteLine("Operation Error : " + ex.Message);
                return -1;
            }

            // Only a created PDF returns 0; a missing argument, an unsupported format and a failed
            // conversion return -1.
            return 0;
        }
    }
}
