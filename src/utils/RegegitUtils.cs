/*
 * Registers a custom URL protocol under HKEY_CLASSES_ROOT\<name> with a "URL Protocol" value, a
 * DefaultIcon taken from exePath, and a shell\open\command that runs exePath. This needs write
 * access to HKEY_CLASSES_ROOT.
 */
using Microsoft.Win32;

namespace Valvobex.utils
{
    public class RegegitUtils
    {
        //写入注册表后，当用JS调用时能正确打开应用程序来运行。 
        //调用JS的HTML代码：用<a>标签将其括起来,如：<a href=unity3dcustom://rungame?sys:param:wait:cmd>运行本地自定义URL协议程序</a> 
        public static void setJsOpen(string name,string exePath)
        {
            RegistryKey classesRoot = Registry.ClassesRoot;//HKEY_CLASSES_ROOT注册表子键

            RegistryKey protocol = classesRoot.CreateSubKey(name);
            protocol.SetValue("", name + "Protocol");
            protocol.SetValue("URL Protocol", name + "Protocol");

            RegistryKey icon = protocol.CreateSubKey("DefaultIcon");
            icon.SetValue("", exePath + ",1");

            RegistryKey command = protocol.CreateSubKey(@"shell\open\command");
            // Windows replaces %1 with the full URL that was opened, and it reaches the program as
            // its first argument.
            command.SetValue("", "\"" + exePath + "\" \"%1\"");
            command.Close();
            icon.Close();
            protocol.Close();

        
        }

    }
}
