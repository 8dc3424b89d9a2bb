/*
 * Builds a Pager on a running controller and checks that it shows one button per desktop, switches
 * and highlights on click, and rebuilds its buttons when settings are saved.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace SharpDesktop.Tests
{
    public class PagerTests : WindowTest
    {
        [Fact]
        public void AButtonShowsItsDesktopAndIsMarked()
        {
            Configuration config = new Configuration();
            VirtualDesktopController controller = StartController(config, false);
            using (Pager pager = new Pager(config, controller))
            {
                // Showing the form creates its handle and lays out the buttons before they are
                // checked.
                pager.Show();
                Assert.Equal(4, pager.Controls.Count);
                Button second = (Button)pager.Controls[1];
                Assert.Equal("2", second.Text);

                second.PerformClick();

                Assert.Same(controller.GetVirtualDesktopArray()[1], controller.CurrentVirtualDesktop);
                Assert.Equal(SystemColors.Highlight, second.BackColor);
                Assert.NotEqual(SystemColors.Highlight, pager.Controls[0].BackColor);
            }
        }

        [Fact]
        public void ButtonsFollowTheSavedSettings()
        {
            Configuration config = new Configuration();
            VirtualDesktopController controller = StartController(config, false);
            using (Pager pager = new Pager(config, controller))
            {
                config.DesktopAmount = 2;
                config.DesktopNames[1].DesktopName = "Mail";
                config.ShowNames = true;
                config.SaveChanges();

                // The first desktop has an empty name, so its button shows the number even with
                // ShowNames on.
                Assert.Equal(new[] { "1", "Mail" }, new[] { pager.Controls[0].Text, pager.Controls[1].Text });
            }
        }
    }
}
