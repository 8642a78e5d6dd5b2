/*
 * Runs two WinForms helpers on real controls: one clips the tab header away with a region, and the
 * other switches on double buffering, which the test reads back through reflection.
 */
using System.Reflection;
using System.Windows.Forms;
using Valvobex.utils;
using Xunit;

namespace Valvobex.Tests
{
    // J22 WinForms helpers, on real controls under Xvfb
    public class FormsTests
    {
        static bool doubleBuffered(Control c)
        {
            // DoubleBuffered is protected on Control, so it is read through its non-public
            // instance property.
            return (bool)typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c, null);
        }

        [Fact]
        public void hidesTabHeadsAndTurnsOnDoubleBuffering()
        {
            using (Form form = new Form())
            {
                TabControl tabs = new TabControl { Width = 200, Height = 100 };
                TabPage page = new TabPage("one");
                tabs.TabPages.Add(page);
                form.Controls.Add(tabs);
                // Showing the form lays out the tab control, which gives the page the position
                // that the region checks rely on.
                form.Show();
                FormUtils.hideTabPageHead(page);
                // the header strip above the page is clipped away, the page itself stays
                Assert.False(tabs.Region.IsVisible(page.Left + 5, 2));
                Assert.True(tabs.Region.IsVisible(page.Left + 5, page.Top + 5));
            }
            using (ListView list = new ListView())
            using (DataGridView grid = new DataGridView())
            {
                WindowUtils.setDoubleBuff(list);
                WindowUtils.setDoubleBuff(grid);
                Assert.True(doubleBuffered(list));
                Assert.True(doubleBuffered(grid));
            }
        }
    }
}
