/*
 * Tests of Configuration and its stored settings: defaults on first use, resizing of the desktop
 * names table by DesktopAmount, persistence and the change event on SaveChanges, and undoing with
 * RejectChanges. A second Configuration built in the same test reads the stored settings, so its
 * assertions check what was written rather than the first object.
 */
using System;
using System.Drawing;
using Xunit;

namespace SharpDesktop.Tests
{
    public class ConfigurationTests : WindowTest
    {
        [Fact]
        public void NewSettingsFileHasDefaults()
        {
            Configuration config = new Configuration();

            Assert.Equal(4, config.DesktopAmount);
            Assert.Equal(1, config.XLayout);
            Assert.Equal(4, config.YLayout);
            Assert.False(config.ShowNames);
            // A new configuration holds four desktops, each with an empty name.
            Assert.Equal(4, config.DesktopNames.Count);
            Assert.All(config.DesktopNames.Select(), row => Assert.Equal("", ((ConfigDataSet.DesktopNamesRow)row).DesktopName));

            Configuration reread = new Configuration();
            Assert.True(reread.ShowPager);
            Assert.Equal(new Size(100, 200), reread.PagerSize);
            Assert.Equal(new Point(0, 0), reread.PagerLocation);
            Assert.Equal(4, reread.DesktopNames.Count);
        }

        [Fact]
        public void DesktopAmountResizesDesktopNames()
        {
            Configuration config = new Configuration();

            config.DesktopAmount = 6;
            Assert.Equal(6, config.DesktopNames.Count);
            // Growing to 6 adds rows at index 4 and 5, and the row at index 5 holds 6, so desktop
            // numbers start at 1.
            Assert.Equal(6, config.DesktopNames[5].DesktopNo);

            config.DesktopAmount = 2;
            // Select() with no filter returns only current rows, while Count would still include
            // the two rows marked deleted.
            Assert.Equal(2, config.DesktopNames.Select().Length);
            Assert.Equal(2, config.DesktopNames[1].DesktopNo);

            // Before a save, the rows deleted above are still in the table
            config.DesktopAmount = 3;
            // Select sorts current rows by DesktopNo. Growing back to 3 must give exactly one row
            // numbered 3, not a deleted row alongside a new one.
            Assert.Equal(new object[] { 1, 2, 3 }, Array.ConvertAll(config.DesktopNames.Select("", "DesktopNo"), row => row["DesktopNo"]));
        }

        [Fact]
        public void SaveChangesWritesTheFileAndRaisesConfigurationChanged()
        {
            Configuration config = new Configuration();
            bool raised = false;
            config.ConfigurationChanged += (sender, e) => raised = true;

            config.DesktopAmount = 3;
            config.DesktopNames[2].DesktopName = "Mail";
            config.XLayout = 3;
            config.YLayout = 1;
            config.ShowNames = true;
            config.ShowPager = false;
            config.PagerSize = new Size(300, 80);
            config.PagerLocation = new Point(20, 30);
            config.SaveChanges();

            Assert.True(raised);
            Configuration reread = new Configuration();
            Assert.Equal(3, reread.DesktopAmount);
            Assert.Equal(3, reread.DesktopNames.Count);
            Assert.Equal("Mail", reread.DesktopNames[2].DesktopName);
            Assert.Equal(3, reread.XLayout);
            Assert.Equal(1, reread.YLayout);
            Assert.True(reread.ShowNames);
            Assert.False(reread.ShowPager);
            Assert.Equal(new Size(300, 80), reread.PagerSize);
            Assert.Equal(new Point(20, 30), reread.PagerLocation);
        }

        [Fact]
        public void RejectChangesDropsWhatWasNotSaved()
        {
            Configuration config = new Configuration();

            config.XLayout = 2;
            config.DesktopAmount = 2;
            // RejectChanges undoes both the layout value and the shrink of the names table, since
            // neither was saved.
            config.RejectChanges();

            Assert.Equal(1, config.XLayout);
            Assert.Equal(4, config.DesktopAmount);
            Assert.Equal(4, config.DesktopNames.Select().Length);
        }
    }
}
