using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

using System.Drawing;

namespace Valvobex.utils
{
    /// <summary>
    /// Windows Forms helpers.
    /// </summary>
    public class FormUtils
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int ShowScrollBar(IntPtr hWnd, int bar, int show);

        /// <summary>
        /// 实现隐藏TabPage的选项卡
        /// </summary>
        /// <param name="tabPage"></param>
        public static void hideTabPageHead(TabPage tabPage)
        {
            // Clipping the TabControl to the page's bounds hides the tab header strip.
            tabPage.Parent.Region = new Region(new RectangleF(tabPage.Left, tabPage.Top, tabPage.Width, tabPage.Height));
        }

    }
}
