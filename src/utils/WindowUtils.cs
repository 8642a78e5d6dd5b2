/*
 * Turns on double buffering for WinForms controls by setting the non-public DoubleBuffered
 * property through reflection, because the property is not public on Control. The ListView
 * overload does the same work as the general one.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Valvobex.utils
{
    public class WindowUtils
    {
        /// <summary>
        /// DataGridView开启双缓冲功能
        /// </summary>
        /// <param name="dgv"></param>

        public static void setDoubleBuff(Control dgv)
        {
            Type dgvType = dgv.GetType();
            PropertyInfo pi = dgvType.GetProperty("DoubleBuffered",
                BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(dgv, true, null);
        }
        public static void setDoubleBuff(ListView lv)
        {
            Type lvType = lv.GetType();
            PropertyInfo pi = lvType.GetProperty("DoubleBuffered",
                BindingFlags.Instance | BindingFlags.NonPublic);
            pi.SetValue(lv, true, null);
        }
    }
}
