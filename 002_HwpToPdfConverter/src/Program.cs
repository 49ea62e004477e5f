/*
 * Converts an HWP or HWPX file to another document or image format through the Hancom HWP COM
 * automation object, from the command line. Main checks the source path and makes it absolute. It
 * then registers the path-checking module in the current user's registry and loads Config from
 * config.json beside the executable. Next it checks the configured output type, derives a target
 * when none is given, and handles an existing target. Finally the COM object opens the source and
 * saves it. _config is static state written by LoadConfig and read by IsSupportedOutput and the
 * conversion, so LoadConfig must run before either.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Linq;

using HwpObjectLib;
using Microsoft.Win32;

namespace HwpToPdfConverter
{
    /// <summary>
    /// Settings deserialized from config.json; a property missing from the JSON keeps its default
    /// here, which is no overwrite and ".docx".
    /// </summary>
    public class Config
    {
        public bool TargetOverWrite { get; set; }
       public string OutputType
        {
            // Normalizes to a leading-dot extension: "pdf" gives ".pdf", ".pdf" stays ".pdf", and
            // any value containing a dot such as "out.pdf" is reduced to its last extension
            // ".pdf".
            get
            {
                if (outputType.StartsWith('.') || outputType.Contains('.'))
                {
                    return Path.GetExtension(outputType);
                }
                return "." + outputType;
            }
            set
            {
                outputType = value;
            }
        }

        private string outputType = ".docx";
    }
    internal class Program
    {

        /// <summary>
        /// Directory holding the running assembly; both config.json and the module DLL are looked
        /// up here, not in the working directory.
        /// </summary>
        private static readonly string _exePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Its name without extension is both the registry value name in RegistModule and the
        /// module name passed to RegisterModule, so the two must stay in step.
        /// </summary>
        private static readonly string _fileChecker = "FilePathChecker.dll";

        private static Config  _config;

            /// <summary>
            /// The HWP COM object is created and used on this thread, so Main runs in a
            /// single-threaded apartment.
            /// </summary>
            [STAThread]    
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Argument가 없습니다. Argument 정보 => arg[0] : 원본파일, arg[1] : target(optional)");
                Console.WriteLine("아래 실행 예제를 참고하세요");
                Console.WriteLine("  1번 예: cmd> HwpToPdfConverter.exe C:\\Sample\\test.hwp");
                Console.WriteLine("  2번 예: cmd> HwpToPdfConverter.exe C:\\Sample\\test.hwp C:\\Sample\\output\\test.pdf");

                return;

            }

            // args.Length is at least 1 here, so source is the first argument; the check below is
            // outside the try, so its exception is not handled by Main's catch blocks.
            string source = args.ElementAtOrDefault(0);
            if (!File.Exists(source))
            {
                Console.WriteLine($"파일이 존재하지 않습니다. : {source} ");
                throw new FileNotFoundException(source);
            }
            FileInfo fi = new FileInfo(source);
            // A relative argument becomes an absolute path, so both the derived target and the
            // path given to the COM object's Open are absolute.
            source = fi.FullName;

            // Null when only the source is given, which triggers the derived target below.
            string target = args.ElementAtOrDefault(1);

            Console.WriteLine("Source : " + source);
            Console.WriteLine("Target : " + target);

            try
            {
                // Runs before conversion because the COM object's RegisterModule call looks the
                // module up by the registry value this writes.
                RegistModule();

                LoadConfig();

                // Only the configured OutputType is checked; the extension of an explicit target
                // is not compared with it.
                if (!IsSupportedOutput())
                {
                    throw new NotSupportedException(target);
                }

                if (string.IsNullOrWhiteSpace(target))
                {
                    // For example C:\Sample\test.hwp with ".pdf" gives C:\Sample\test.pdf.
                    target = Path.ChangeExtension(source, _config.OutputType);
                }


                if (File.Exists(target))
                {
                    if (_config.TargetOverWrite)
                    {
                        // The old target is removed before conversion starts, so it is gone even
                        // if the save later fails.
                        File.Delete(target);
                    }
                    else
                    {
                        throw new ApplicationException($"{target} is already exist. Delete or OverwriteOption set true in config.json.");
                    }
                }

                // A bare file name as target has no directory part, so creation is skipped and the
                // file goes to the working directory.
                var directory = Path.GetDirectoryName(target);
                if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                ConvertHwpToOutputType(source, target, _config.TargetOverWrite);

            }
            catch (FileNotFoundException exp)
            {
                Console.WriteLine("File not found exception : " + exp.Message);
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
        }

        /// <summary>
        /// System.Text.Json matches property names case-sensitively by default, so keys in
        /// config.json must be spelled exactly TargetOverWrite and OutputType.
        /// </summary>
        private static void LoadConfig()
        {
            var path = Path.Combine(_exePath,"config.json");
            if(!File.Exists(path))
            {
                _config = new Config();
                return;
            }

            _config = JsonSerializer.Deserialize<Config>(File.ReadAllText(path));

        }

        private static void ConvertHwpToOutputType(string source, string target, bool isOverwrite)
        {

            // "TEST.HWPX" becomes "hwpx"; the upper-cased form is later passed to Open as the
            // format name.
            var hwpType = Path.GetExtension(source).TrimStart('.').ToLower();
            if(hwpType != "hwp" && hwpType != "hwpx")
            {
                throw new ApplicationException("Not supported file type : " + Path.GetFileName(source));
            }

            HwpObject hwpObj = new HwpObject();
            try
            {
                // Keeps the HWP window hidden during the conversion.
                hwpObj.XHwpWindows.Active_XHwpWindow.Visible = 0;

                //보안모듈 등록
                hwpObj.RegisterModule("FilePathCheckDLL", Path.GetFileNameWithoutExtension(_fileChecker));
                //경고창 숨김
                hwpObj.SetMessageBoxMode(0x00222221);

                //---------한글 컨트롤-----------
                //한글 오픈
                var opened = hwpObj.Open(source, hwpType.ToUpper(), "lock:false;forceopen:true;");
                //한글을 설정된 형식(OutputType)으로 target에 저장한다.

                // A document that failed to open is not saved, and either failure ends the process
                // with exit code 1.
                var result = opened && hwpObj.SaveAs(target, _config.OutputType.TrimStart('.').ToUpper(), "");
                if (!result)
                {
                    Console.WriteLine($"변환 실패");
                    Environment.ExitCode = 1;
                }
            }
            finally
            {
                //문서닫기
                hwpObj.Clear(0);

                //한글 종료
                hwpObj.Quit();
                //---------한글 컨트롤 끝-----------

                //리소스 해제
                Marshal.ReleaseComObject(hwpObj);
            }
        }


        /// <summary>
        /// Makes HKCU\SOFTWARE\HNC\HwpAutomation\Modules hold a value naming the module DLL in
        /// _exePath. An existing value is kept while the file it points to exists; otherwise the
        /// value is rewritten. HwpAutomation and Modules are created if missing, but the HNC key
        /// must already exist.
        /// </summary>
        private static void RegistModule()
        {
            RegistryKey rootKey = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).OpenSubKey("HNC", true);

            if (rootKey == null)
            {
                throw new Exception("Not installed HNC. Please install HNC v2010 or higher.");
            }

            RegistryKey moduleKey = rootKey.CreateSubKey("HwpAutomation")?.CreateSubKey("Modules");

            if (moduleKey == null)
            {
                throw new Exception("Failed to load module registry. Contact administrator.");
            }

            // 보안모듈 dll 의 filename. 확장자는 제외해야 한다.
            var key = Path.GetFileNameWithoutExtension(_fileChecker);

            // 해당 레지스트리 키가 존재하는지 체크
            object value = moduleKey.GetValue(key);

            // 없다면
            if (value == null)
            {
                // 대상 input 경로 체크
                var fileInfo = new FileInfo(_exePath + "\\" + _fileChecker);

                if (!fileInfo.Exists)
                {
                    throw new ApplicationException("Not found module : " + fileInfo.FullName);
                }

                // 레지스트리 등록
                moduleKey.SetValue(key, fileInfo.FullName);
            }
            else // 있다면, 
            {
                // 해당 경로에 파일이 있는지
                if (!File.Exists(value.ToString()))
                {
                    // 없다면 현재 위치(실행파일이 있는)로 업데이트
                    var fileInfo = new FileInfo(_exePath + "\\" + _fileChecker);

                    if (!fileInfo.Exists)
                    {
                        throw new ApplicationException("Not found module : " + fileInfo.FullName);
                    }

                    moduleKey.SetValue(key, fileInfo.FullName);
                }
            }
        }

        /// <summary>
        /// Removes the module's registry value if present; it reaches the Modules key the same way
        /// RegistModule does.
        /// </summary>
        private static void DeleteRegistModule()
        {
            RegistryKey rootKey = Registry.CurrentUser.OpenSubKey("SOFTWARE", true).OpenSubKey("HNC", true);

            if (rootKey == null)
            {
                throw new Exception("Not installed HNC. Please install HNC v2010 or higher.");
            }

            RegistryKey moduleKey = rootKey.CreateSubKey("HwpAutomation")?.CreateSubKey("Modules");

            if (moduleKey == null)
            {
                throw new Exception("Failed to load module registry. Contact administrator.");
            }

            var key = Path.GetFileNameWithoutExtension(_fileChecker);

            if (moduleKey.GetValue(key) != null)
            {
                moduleKey.DeleteValue(key);
            }
        }

        private static bool IsSupportedOutput()
        {
            var supported = new string[] { "pdf", "doc", "docx", "odt", "html", "xml", "rtf", "txt", "csv", "odt", "2b", "bmp", "jpg", "gif", "png", "wmf", "emf" };

            // The comparison is case-sensitive and drops only the dot, so ".pdf" passes but ".PDF"
            // becomes "PDF" and is rejected.
            return supported.Contains(_config.OutputType.TrimStart('.'));
        }

        private static void VersionRegCheck()
        {
        }
    }
}
