// Stand-in for Hancom Office's word processor automation object (HwpObjectLib): only the members
// that HwpToPdfConverter calls; SaveAs hands the opened document to LibreOffice.
using System.IO;
using Microsoft.Win32;

namespace HwpObjectLib
{
    public class HwpObject
    {
        private string _path;

        public XHwpWindows XHwpWindows { get; } = new XHwpWindows();

        /// <summary>True when the automation module registry names the module and its file exists.</summary>
        public bool RegisterModule(string type, string name)
        {
            var modules = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\HNC\HwpAutomation\Modules");
            var file = modules?.GetValue(name) as string;
            return file != null && File.Exists(file);
        }

        public void SetMessageBoxMode(int mode)
        {
        }

        public bool Open(string path, string format, string arg)
        {
            _path = path;
            return File.Exists(path);
        }

        public bool SaveAs(string path, string format, string arg)
        {
            return Stubs.LibreOffice.Convert(_path, path, format.ToLower());
        }

        public void Clear(int option)
        {
            _path = null;
        }

        public void Quit()
        {
        }
    }

    public class XHwpWindows
    {
        public XHwpWindow Active_XHwpWindow { get; } = new XHwpWindow();
    }

    public class XHwpWindow
    {
        public int Visible { get; set; }
    }
}
