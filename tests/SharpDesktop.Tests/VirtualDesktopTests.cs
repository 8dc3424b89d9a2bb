/*
 * Unit tests of VirtualDesktop that use made-up handles and open no windows: the rename event,
 * merging window lists, and renumbering the window order.
 */
using System;
using Xunit;

namespace SharpDesktop.Tests
{
    public class VirtualDesktopTests
    {
        [Fact]
        public void RenamingRaisesVirtualDesktopNameChanged()
        {
            VirtualDesktop vd = new VirtualDesktop("Work");
            VirtualDesktop renamed = null;
            vd.VirtualDesktopNameChanged += (sender, e) => renamed = e.VirtualDesktop;

            vd.VirtualDesktopName = "Play";

            Assert.Same(vd, renamed);
        }

        [Fact]
        public void MergeTakesTheOtherWindowsWithoutDoubles()
        {
            VirtualDesktop vd = new VirtualDesktop();
            VirtualDesktop other = new VirtualDesktop();
            // The two SharpWindow objects for handle 1 are different instances, so Merge must
            // recognise doubles by handle, and it appends only handle 2.
            vd.ManagedWindows.Add(new SharpWindow(new IntPtr(1)));
            other.ManagedWindows.Add(new SharpWindow(new IntPtr(1)));
            other.ManagedWindows.Add(new SharpWindow(new IntPtr(2)));

            vd.Merge(other);

            Assert.Equal(new[] { new IntPtr(1), new IntPtr(2) }, vd.ManagedWindows.ConvertAll(w => w.Handle));
        }

        [Fact]
        public void ReorganizeWindowOrderNumbersWindowsAndPutsNewOnesLast()
        {
            VirtualDesktop vd = new VirtualDesktop();
            SharpWindow back = new SharpWindow(new IntPtr(1));
            SharpWindow added = new SharpWindow(new IntPtr(2));
            SharpWindow front = new SharpWindow(new IntPtr(3));
            // The orders 7 and 2 become 2 and 1, keeping their relative order. added, whose order
            // is left as constructed, is expected to come last with 3.
            back.WindowOrder = 7;
            front.WindowOrder = 2;
            vd.ManagedWindows.AddRange(new[] { back, added, front });

            vd.ReorganizeWindowOrder();

            Assert.Equal(1, front.WindowOrder);
            Assert.Equal(2, back.WindowOrder);
            Assert.Equal(3, added.WindowOrder);
        }
    }
}
