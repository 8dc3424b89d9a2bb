/*
 * Drives VirtualDesktopController against real windows opened by the WindowTest helpers. The tests
 * cover taking in old and new windows with backups, switching desktops with visibility, focus and
 * z order, closed windows, RestoreDesktop, starting after a run that left backups, desktop changes
 * from saved settings, and adding and removing desktops by API. The watcher reports windows some
 * time after they appear, so the tests poll with WaitFor rather than assert at once.
 */
using System;
using System.Threading.Tasks;
using SharpDesktop.NativeCalls;
using Xunit;

namespace SharpDesktop.Tests
{
    public class ControllerTests : WindowTest
    {
        /// <summary>
        /// Polls until the desktop manages a window with w's handle.
        /// </summary>
        private static void WaitForManaged(VirtualDesktop vd, SharpWindow w)
        {
            WaitFor(() => vd.FindManagedWindowByHandle(w.Handle) != null);
        }

        [Fact]
        public void OpenWindowsGoOntoTheCurrentDesktopWithABackup()
        {
            // One window exists before the controller starts and one is opened after, so both the
            // first scan and the watcher are covered.
            SharpWindow before = OpenWindow();
            VirtualDesktopController controller = StartController(new Configuration(), false);
            SharpWindow after = OpenWindow();

            Assert.Equal(4, controller.GetVirtualDesktopArray().Length);
            WaitForManaged(controller.CurrentVirtualDesktop, before);
            WaitForManaged(controller.CurrentVirtualDesktop, after);
            Assert.Contains(WindowRecovery.RecoverWindows(), w => w.Handle == before.Handle);
            Assert.Contains(WindowRecovery.RecoverWindows(), w => w.Handle == after.Handle);
        }

        [Fact]
        public void SwitchingHidesOneDesktopAndShowsTheOtherInItsOldOrder()
        {
            VirtualDesktopController controller = StartController(new Configuration(), false);
            VirtualDesktop[] desktops = controller.GetVirtualDesktopArray();
            SharpWindow back = OpenWindow();
            SharpWindow front = OpenWindow();
            WaitForManaged(desktops[0], back);
            WaitForManaged(desktops[0], front);
            // Focusing back raises it above front, and the test expects that order to come back
            // when desktop 0 is shown again.
            back.Focus();
            int changes = 0;
            controller.VirtualDesktopChanged += (sender, e) => changes++;

            controller.ShowVirtualDesktop(desktops[1]);
            Assert.Equal(1, changes);
            Assert.Same(desktops[1], controller.CurrentVirtualDesktop);
            Assert.False(User32.IsWindowVisible(back.Handle));
            Assert.False(User32.IsWindowVisible(front.Handle));
            SharpWindow other = OpenWindow();
            WaitForManaged(desktops[1], other);

            controller.ShowVirtualDesktop(desktops[0]);
            Assert.True(User32.IsWindowVisible(back.Handle));
            Assert.True(User32.IsWindowVisible(front.Handle));
            Assert.False(User32.IsWindowVisible(other.Handle));
            Assert.Equal(back.Handle, User32.GetForegroundWindow());
            IntPtr below = back.Handle;
            // Walks down the z order from back with GW_HWNDNEXT until it reaches front or the end,
            // IntPtr.Zero. Ending on front proves front lies below back.
            while ((below = User32.GetWindow(below, GetWindowCmd.GW_HWNDNEXT)) != IntPtr.Zero && below != front.Handle)
            {
            }
            Assert.Equal(front.Handle, below);

            // Desktop 0 is already current here, so showing it again must raise no event and the
            // count stays at 2.
            controller.ShowVirtualDesktop(desktops[0]);
            Assert.Equal(2, changes);
            Assert.Throws<VirtualDesktopNotInControllerException>(() => controller.ShowVirtualDesktop(new VirtualDesktop()));
        }

        [Fact]
        public async Task HidingPassesOverAWindowClosedBeforeTheWatcherSawIt()
        {
            VirtualDesktop vd = new VirtualDesktop();
            SharpWindow w = OpenWindow();
            vd.ManagedWindows.Add(w);
            // Handle 1 is not a live window, and the task with a 5 second limit checks that hiding
            // finishes anyway and still hides the real window.
            vd.ManagedWindows.Add(new SharpWindow(new IntPtr(1)));

            Task hiding = Task.Run(() => vd.HideManagedWindows());
            Assert.Same(hiding, await Task.WhenAny(hiding, Task.Delay(5000)));
            Assert.False(User32.IsWindowVisible(w.Handle));
        }

        [Fact]
        public void AClosedWindowLeavesItsDesktopAndItsBackup()
        {
            VirtualDesktopController controller = StartController(new Configuration(), false);
            SharpWindow w = OpenWindow();
            WaitForManaged(controller.CurrentVirtualDesktop, w);

            CloseWindow(w);

            WaitFor(() => controller.FindManagedWindowByHandle(w.Handle) == null);
            // Closing the only managed window must also delete its backup, leaving none.
            Assert.False(WindowRecovery.HasBackups());
        }

        [Fact]
        public void RestoreDesktopShowsEveryWindowAndClearsTheBackups()
        {
            VirtualDesktopController controller = StartController(new Configuration(), false);
            SharpWindow w = OpenWindow();
            WaitForManaged(controller.CurrentVirtualDesktop, w);
            controller.ShowVirtualDesktop(controller.GetVirtualDesktopArray()[2]);
            Assert.False(User32.IsWindowVisible(w.Handle));

            controller.RestoreDesktop();

            Assert.True(User32.IsWindowVisible(w.Handle));
            Assert.False(WindowRecovery.HasBackups());
        }

        [Fact]
        public void AStartAfterARunThatDidNotEndShowsTheBackedUpWindows()
        {
            VirtualDesktopController crashed = StartController(new Configuration(), false);
            SharpWindow w = OpenWindow();
            WaitForManaged(crashed.CurrentVirtualDesktop, w);
            crashed.ShowVirtualDesktop(crashed.GetVirtualDesktopArray()[1]);
            // Stopping the watcher without RestoreDesktop leaves the backups in place, as after a
            // run that did not end. The second controller, told backups exist, must show w again
            // even though it was hidden on desktop 1.
            crashed.WindowCreationWatcher.StopWatching();

            Assert.True(WindowRecovery.HasBackups());
            StartController(new Configuration(), WindowRecovery.HasBackups());

            Assert.True(User32.IsWindowVisible(w.Handle));
        }

        [Fact]
        public void SavedSettingsAddRemoveAndRenameDesktops()
        {
            Configuration config = new Configuration();
            VirtualDesktopController controller = StartController(config, false);
            VirtualDesktop[] desktops = controller.GetVirtualDesktopArray();
            // w ends up on desktop 3 while desktop 2 is current. Shrinking to two desktops keeps
            // the first two instances, makes desktop 1 current, and must leave w, from a removed
            // desktop, visible.
            controller.ShowVirtualDesktop(desktops[3]);
            SharpWindow w = OpenWindow();
            WaitForManaged(desktops[3], w);
            controller.ShowVirtualDesktop(desktops[2]);
            bool raised = false;
            controller.ConfigurationChanged += (sender, e) => raised = true;

            config.DesktopAmount = 2;
            config.SaveChanges();

            Assert.True(raised);
            Assert.Equal(new[] { desktops[0], desktops[1] }, controller.GetVirtualDesktopArray());
            Assert.Same(desktops[1], controller.CurrentVirtualDesktop);
            Assert.True(User32.IsWindowVisible(w.Handle));

            config.DesktopAmount = 3;
            // Names apply to the existing desktop instances, and the desktop added by growing to 3
            // is found by its name and gets number 3.
            config.DesktopNames[0].DesktopName = "Mail";
            config.DesktopNames[2].DesktopName = "Web";
            config.SaveChanges();

            Assert.Equal(3, controller.GetVirtualDesktopArray().Length);
            Assert.Equal("Mail", desktops[0].VirtualDesktopName);
            Assert.Equal(3, controller.GetDesktopNumber(controller.FindVirtualDesktopByName("Web")));
        }

        [Fact]
        public void DesktopsByApi()
        {
            VirtualDesktopController controller = StartController(new Configuration(), false);
            VirtualDesktop added = new VirtualDesktop("Extra");

            // After the four desktops from the configuration, an added one gets number 5. Adding
            // the same instance again throws, and once it is removed by name its number is -1.
            controller.AddVirtualDesktop(added);
            Assert.Equal(5, controller.GetDesktopNumber(added));
            Assert.Throws<VirtualDesktopAlreadyAddedException>(() => controller.AddVirtualDesktop(added));

            controller.RemoveVirtualDesktop("Extra");
            Assert.Equal(-1, controller.GetDesktopNumber(added));
            Assert.Null(controller.FindVirtualDesktopByName("Extra"));
            Assert.Throws<ArgumentNullException>(() => controller.RemoveVirtualDesktop((VirtualDesktop)null));
        }
    }
}
