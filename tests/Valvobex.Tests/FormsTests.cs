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
            return (bool)typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c, null);
        }

        [Fact]
        public void hidesTabHeadsAndTurnsOnDoubleBuffering()
        {
            using (TabControl tabs = new TabControl { Width = 200, Height = 100 })
            {
                TabPage page = new TabPage("one");
                tabs.TabPages.Add(page);
                FormUtils.hideTabPageHead(page);
                Assert.Equal(new System.Drawing.RectangleF(page.Left, page.Top, page.Width, page.Height), page.Region.GetBounds(page.CreateGraphics()));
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
