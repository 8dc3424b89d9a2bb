/*
 * Polls the top-level windows on a separate thread, pausing about 250 ms between passes, and
 * reports changes as events. Each pass clears liveness marks, enumerates windows, adds qualifying
 * new ones and raises WindowCreated, and raises WindowMinimized for known iconic windows. It then
 * drops windows that IsWindow no longer reports, raising WindowDestroyed, and finally raises
 * WindowEnumerationCompleted. All events fire on the watcher thread. StopWatching ends the loop
 * and wakes a sleeping pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SharpDesktop.NativeCalls;

namespace SharpDesktop
{
    public class WindowCreationWatcher
    {
        List<SharpWindow> _windowList;
        volatile bool _keepWatching;
        object _sleepLock;
        /// <summary>
        /// Handle of a hidden Form created once per process in the static constructor. Windows
        /// whose parent is this form are accepted even when not visible.
        /// </summary>
        static IntPtr _desktopStorageHandle;

        // A copy: the watcher thread alone changes _windowList, and reads it without the lock
        public List<SharpWindow> WindowList
        {
            get
            {
                lock (_windowList)
                {
                    return new List<SharpWindow>(_windowList);
                }
            }
        }
        public static IntPtr DesktopStorageHandle
        {
            get
            {
                return _desktopStorageHandle;
            }
        }

        static WindowCreationWatcher()
        {
            Form f = new Form();
            f.CreateControl();
            _desktopStorageHandle = f.Handle;
        }
        public WindowCreationWatcher()
        {
            _windowList = new List<SharpWindow>();
            _keepWatching = false;
            _sleepLock = new Object();
        }


        /// <summary>
        /// A window not yet known qualifies if it is visible or parented to the storage form. Its
        /// parent must be none, the desktop window or the storage form, and it must not have
        /// WS_EX_TOOLWINDOW. Returning true keeps EnumWindows going.
        /// </summary>
        bool EnumWindowsProc(IntPtr hWnd, IntPtr lParams)
        {
            SharpWindow w;
            IntPtr exStyle = User32.GetWindowLongPtr(hWnd, GWL.GWL_EXSTYLE);
            bool visible = User32.IsWindowVisible(hWnd);
            bool iconic = User32.IsIconic(hWnd);
            w = GetWindowByHandle(hWnd);

            if (w != null)
            {
                w.CheckIsAlive = true;
            }
            else
            {
                if (visible || User32.GetParent(hWnd) == _desktopStorageHandle)
                {
                    if (User32.GetParent(hWnd) == IntPtr.Zero || User32.GetParent(hWnd) == User32.GetDesktopWindow()
                        || User32.GetParent(hWnd) == _desktopStorageHandle)
                    {
                        if ((exStyle.ToInt32() & (Int32)GWL_EX.WS_EX_TOOLWINDOW) == 0)
                        {
                            w = new SharpWindow(hWnd);
                            lock (_windowList)
                            {
                                _windowList.Add(w);
                            }
                            OnWindowCreated(new WindowCreationWatcherEventArgs(w));
                        }
                    }
                }
            }
            // Fires on every pass while the window stays iconic, not just once. This includes a
            // window created in this same pass.
            if (w != null)
            {
                if (w.CheckIsAlive && iconic)
                {
                    OnWindowMinimized(new WindowCreationWatcherEventArgs(w));
                }
            }
            return true;
        }
        /// <summary>
        /// Linear search without the lock; only the watcher thread changes the list.
        /// </summary>
        SharpWindow GetWindowByHandle(IntPtr hWnd)
        {
            SharpWindow window = null;

            foreach (SharpWindow w in _windowList)
            {
                if (w.Handle == hWnd)
                {
                    window = w;
                    break;
                }
            }
            return window;
        }
        void OnWindowCreated(WindowCreationWatcherEventArgs e)
        {
            if (WindowCreated != null)
                WindowCreated(this, e);
        }
        void OnWindowDestroyed(WindowCreationWatcherEventArgs e)
        {
            if (WindowDestroyed != null)
                WindowDestroyed(this, e);
        }
        void OnWindowMinimized(WindowCreationWatcherEventArgs e)
        {
            if (WindowMinimized != null)
                WindowMinimized(this, e);
        }
        void OnWindowEnumerationCompleted()
        {
            if (WindowEnumerationCompleted != null)
                WindowEnumerationCompleted(this, EventArgs.Empty);
        }
        /// <summary>
        /// Collects first and removes afterwards, because removing inside the foreach over
        /// _windowList would throw InvalidOperationException. WindowDestroyed fires while the
        /// window is still in the list.
        /// </summary>
        void RemoveDestroyedWindows()
        {
            ArrayList windowsToRemove = new ArrayList();

            foreach (SharpWindow w in _windowList)
            {
                if (w.CheckIsAlive == false)
                {
                    windowsToRemove.Add(w);
                    OnWindowDestroyed(new WindowCreationWatcherEventArgs(w));
                }
            }
            if (windowsToRemove != null)
            {
                foreach (SharpWindow w in windowsToRemove)
                {
                    lock (_windowList)
                    {
                        _windowList.Remove(w);
                    }
                }
            }
        }
        void ResetWindowsCheckAlive()
        {
            foreach (SharpWindow w in _windowList)
            {
                w.CheckIsAlive = false;
            }
        }
        void Watch()
        {
            // One delegate is built and reused for every EnumWindows pass.
            EnumWindowsProc callBackPtr = new EnumWindowsProc(EnumWindowsProc);

            while (_keepWatching == true)
            {
                ResetWindowsCheckAlive();

                User32.EnumWindows(callBackPtr, IntPtr.Zero);
                RemoveDestroyedWindows();
                OnWindowEnumerationCompleted();

                lock (_sleepLock)
                {
                    // The 250 ms wait ends early when StopWatching pulses _sleepLock.
                    Monitor.Wait(_sleepLock, 250); // to not enum too often
                }
            }
        }
        /// <summary>
        /// A second call while already watching returns without starting another thread. The thread
        /// is a foreground thread, so it keeps the process alive until StopWatching is called.
        /// </summary>
        public void StartWatching()
        {
            if (_keepWatching)
            {
                return;
            }
            _keepWatching = true;

            Thread thread = new Thread(new ThreadStart(Watch));
            thread.Name = "WindowWatcher";

            thread.Start();
        }

        /// <summary>
        /// A pass already in progress finishes before the loop sees the cleared flag.
        /// </summary>
        public void StopWatching()
        {
            _keepWatching = false;
            lock (_sleepLock)
            {
                Monitor.Pulse(_sleepLock); // wakes up the enum thread if it sleeps
            }
        }

        public event WindowCreationWatcherEventHandler WindowCreated;
        public event WindowCreationWatcherEventHandler WindowDestroyed;
        public event WindowCreationWatcherEventHandler WindowMinimized;
        public event EventHandler WindowEnumerationCompleted;


    }
    public class WindowCreationWatcherEventArgs : EventArgs
    {
        SharpWindow _window;
        public WindowCreationWatcherEventArgs(SharpWindow w)
        {
            _window = w;
        }
        public SharpWindow Window
        {
            get
            {
                return _window;
            }
        }
    }
}
