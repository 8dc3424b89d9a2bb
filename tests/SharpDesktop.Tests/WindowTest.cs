/*
 * Gives every test a shared fixture. The constructor points XDG_CONFIG_HOME at a temporary folder,
 * and StartController and OpenWindow record what they create so that Dispose can undo it. Windows
 * are found by title, and each wait polls a condition through WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SharpDesktop.NativeCalls;
using Xunit;

namespace SharpDesktop.Tests
{
    // Base of every test: settings and backups in a temporary XDG_CONFIG_HOME, removed after each test
    // (Mono takes Application.UserAppDataPath from it); xlogo windows on the test run's own X server,
    // and the controllers of a test, ended after it.
    public abstract class WindowTest : IDisposable
    {
        /// <summary>
        /// The folder name holds only the process id, so all tests in one run share this folder.
        /// Dispose deletes it after each test, so no settings carry over between tests.
        /// </summary>
        private static readonly string ConfigHome = Path.Combine(Path.GetTempPath(), "SharpDesktop.Tests." + Process.GetCurrentProcess().Id);
        private Dictionary<string, Process> _programs = new Dictionary<string, Process>();
        private List<VirtualDesktopController> _controllers = new List<VirtualDesktopController>();

        protected WindowTest()
        {
            // This runs before any controller is created, so the settings of every controller land
            // in the temporary folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
        }

        protected VirtualDesktopController StartController(Configuration config, bool recoveryMode)
        {
            VirtualDesktopController controller = new VirtualDesktopController(config, recoveryMode);
            _controllers.Add(controller);
            return controller;
        }

        // Starts an xlogo with a title of its own and waits for its window
        protected SharpWindow OpenWindow(string geometry = "100x100+10+10")
        {
            // The "N" format gives 32 hex digits with no hyphens or spaces, so the title reaches
            // xlogo as a single argument.
            string title = "test-" + Guid.NewGuid().ToString("N");
            _programs.Add(title, Process.Start("xlogo", "-title " + title + " -geometry " + geometry));
            WaitFor(() => FindWindow(title) != null);
            return FindWindow(title);
        }

        protected void CloseWindow(SharpWindow w)
        {
            // Only windows opened through OpenWindow are in the map. Any other title throws
            // KeyNotFoundException.
            Process program = _programs[w.GetWindowText()];
            program.Kill();
            program.WaitForExit();
            WaitFor(() => !User32.IsWindow(w.Handle));
        }

        protected static SharpWindow FindWindow(string title)
        {
            SharpWindow found = null;
            User32.EnumWindows((hWnd, lParam) =>
            {
                if (new SharpWindow(hWnd).GetWindowText() == title)
                {
                    found = new SharpWindow(hWnd);
                }
                // Returning false stops the enumeration at the first match. If no window has the
                // title, the method returns null.
                return found == null;
            }, IntPtr.Zero);
            return found;
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // There are up to 200 polls 50 ms apart, about ten seconds. A last check then fails
            // the test if the condition still does not hold.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        public void Dispose()
        {
            foreach (VirtualDesktopController controller in _controllers)
            {
                // Desktops are restored while their windows still exist.
                controller.RestoreDesktop();
            }
            foreach (KeyValuePair<string, Process> program in _programs)
            {
                if (!program.Value.HasExited)
                {
                    program.Value.Kill();
                    program.Value.WaitForExit();
                }
                // For windows already closed through CloseWindow, the kill step is skipped and
                // only this wait runs.
                WaitFor(() => FindWindow(program.Key) == null);
            }
            if (Directory.Exists(ConfigHome))
            {
                Directory.Delete(ConfigHome, true);
            }
        }
    }
}
