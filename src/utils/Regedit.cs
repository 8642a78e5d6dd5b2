/*
 * Reads and writes values under HKEY_CURRENT_USER\SOFTWARE\<node>. The static constructor opens
 * SOFTWARE writable once and shares it. GetData returns null when the node is missing, and AddItem
 * creates the node when needed.
 */
using Microsoft.Win32;

namespace Valvobex.utils
{
    public class Regedit
    {
        private const string SUB_KEY = "SOFTWARE";
        private static readonly RegistryKey HKCU;
        private static readonly RegistryKey SOFTWARE;

        static Regedit()
        {
            HKCU = Registry.CurrentUser;
            SOFTWARE = HKCU.OpenSubKey(SUB_KEY, true);
        }

        public static object GetData(string node, string name)
        {
            using (RegistryKey Key = SOFTWARE.OpenSubKey(node, true))
            {
                return Key?.GetValue(name);
            }
        }

        public static void AddItem(string node, string name, object value)
        {
            using (RegistryKey Key = SOFTWARE.CreateSubKey(node))
            {
                Key?.SetValue(name, value);
            }
        }

    }
}
