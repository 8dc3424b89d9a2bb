/*
 * Checks SharpWindow on real windows, the events of WindowCreationWatcher, and WindowRecovery
 * backups. SharpWindow is tested for reading text, position, icon and snapshot, hiding and
 * showing, z order and focus. The watcher test waits for its first enumeration, then opens,
 * minimizes and closes a window and polls for each event. The recovery test uses made-up handles,
 * because backups need no live window.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using SharpDesktop.NativeCalls;
using Xunit;

namespace SharpDesktop.Tests
{
    public class WindowJobTests : WindowTest
    {
        [Fact]
        public void SharpWindowReadsAndMovesItsWindow()
        {
            SharpWindow below = OpenWindow();
            // The geometry string gives width x height + x + y, as the asserted rectangle 30, 40,
            // 120, 80 shows.
            SharpWindow w = OpenWindow("120x80+30+40");

            Assert.StartsWith("test-", w.GetWindowText());
            Assert.Equal(new Rectangle(30, 40, 120, 80), w.GetWindowPosition());
            Assert.Null(w.GetWindowIcon());

            Assert.True(w.HideWindow());
            Assert.True(w.Hidden);
            Assert.False(User32.IsWindowVisible(w.Handle));
            Assert.True(w.ShowWindow());
            Assert.True(User32.IsWindowVisible(w.Handle));

            // SetZOrderPosition places w directly under below, which the GW_HWNDNEXT check
            // confirms.
            Assert.True(w.SetZOrderPosition(below));
            Assert.Equal(w.Handle, User32.GetWindow(below.Handle, GetWindowCmd.GW_HWNDNEXT));
            w.Focus();
            Assert.Equal(w.Handle, User32.GetForegroundWindow());

            // The snapshot has the window's size, and taking it must not move the window.
            Assert.Equal(new Size(120, 80), w.GetSnapshot().Size);
            Assert.Equal(new Rectangle(30, 40, 120, 80), w.GetWindowPosition());

            CloseWindow(w);
            // ShowWindow returns false for a window that has been closed.
            Assert.False(w.ShowWindow());
        }

        [Fact]
        public void WatcherReportsCreatedMinimizedAndDestroyedWindows()
        {
            WindowCreationWatcher watcher = new WindowCreationWatcher();
            SharpWindow created = null, minimized = null, destroyed = null;
            bool completed = false;
            watcher.WindowCreated += (sender, e) => created = e.Window;
            watcher.WindowMinimized += (sender, e) => minimized = e.Window;
            watcher.WindowDestroyed += (sender, e) => destroyed = e.Window;
            watcher.WindowEnumerationCompleted += (sender, e) => completed = true;
            watcher.StartWatching();
            try
            {
                // Waiting for the first enumeration means the next WindowCreated can only come
                // from the window opened after it.
                WaitFor(() => completed);
                SharpWindow w = OpenWindow();
                WaitFor(() => created != null && created.Handle == w.Handle);

                // Going through the list while the watcher adds a window
                SharpWindow second = null;
                foreach (SharpWindow x in watcher.WindowList)
                {
                    if (second == null)
                    {
                        // second is opened only on the first pass, and the loop waits for the
                        // watcher to report it, so the list grows while it is being enumerated.
                        // The loop must finish without an exception.
                        second = OpenWindow();
                        WaitFor(() => created.Handle == second.Handle);
                    }
                }

                // Changes the window's WM_STATE property from outside the process, which the
                // watcher is expected to report as a minimize.
                Process.Start("xprop", "-id " + w.Handle + " -f WM_STATE 32c -set WM_STATE 3").WaitForExit();
                WaitFor(() => minimized != null && minimized.Handle == w.Handle);

                CloseWindow(w);
                WaitFor(() => destroyed != null && destroyed.Handle == w.Handle);
                Assert.DoesNotContain(watcher.WindowList, x => x.Handle == w.Handle);
            }
            finally
            {
                watcher.StopWatching();
            }
        }

        [Fact]
        public void WindowRecoveryKeepsOneBackupPerWindow()
        {
            SharpWindow first = new SharpWindow(new IntPtr(0x1234));
            SharpWindow second = new SharpWindow(new IntPtr(0x5678));
            Assert.False(WindowRecovery.HasBackups());

            Assert.True(WindowRecovery.BackupWindow(first));
            // Backing up the same window twice must still leave one entry. The handles are sorted
            // numerically so the check does not depend on the order RecoverWindows returns them
            // in.
            Assert.True(WindowRecovery.BackupWindow(first));
            Assert.True(WindowRecovery.BackupWindow(second));
            Assert.True(WindowRecovery.HasBackups());
            Assert.Equal(new[] { first.Handle, second.Handle }, WindowRecovery.RecoverWindows().Select(w => w.Handle).OrderBy(h => h.ToInt64()));

            Assert.True(WindowRecovery.DeleteBackup(first));
            Assert.Equal(new[] { second.Handle }, WindowRecovery.RecoverWindows().Select(w => w.Handle));

            Assert.True(WindowRecovery.ClearAllBackups());
            Assert.False(WindowRecovery.HasBackups());
        }
    }
}
