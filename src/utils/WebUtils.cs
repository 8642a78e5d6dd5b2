/*
 * Opens a URL with the program registered for the http scheme under HKEY_CLASSES_ROOT. It falls
 * back to explorer.exe when that key is missing or any step throws.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace Valvobex.utils
{
    public class WebUtils
    {
        /// <summary>
        /// 使用本地程序默认的方式打开网页
        /// </summary>
        /// <param name="url"></param>
        public static void openWeb(string url)
        {
            try
            {
                RegistryKey regkey = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command\");
                if (regkey != null)
                {
                    string str = regkey.GetValue("").ToString();
                    regkey.Close();
                    // Keeps only the text before the first space of the registered command,
                    // dropping its arguments, and passes the URL as the only argument.
                    str = str.Split(new char[] { ' ' })[0];
                    Process.Start(str, url);
                }
                else Process.Start("explorer.exe", url);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("explorer.exe", url);
                }
                catch { }
            }
        }
    }
}
