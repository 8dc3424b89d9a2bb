/*
 * Groups a set of windows under a name and switches them out and back in. HideManagedWindows walks
 * the screen's z-order from the top, hides each managed window and pushes it onto a stack.
 * ShowManagedWindows later shows the windows in WindowOrder sequence, then pops the stack to
 * restack them as they were and focuses the one that was topmost. ReorganizeWindowOrder renumbers
 * WindowOrder to 1..n, which ShowManagedWindows needs in order to reach every window. Renaming
 * raises VirtualDesktopNameChanged.
 */
using System;
using System.Collections.Generic;

using SharpDesktop.NativeCalls;

namespace SharpDesktop
{
    public class VirtualDesktop
    {
        #region Members

        private string _name;
        private List<SharpWindow> _managedWindows;
        /// <summary>
        /// HideManagedWindows fills this top-first, so the bottommost hidden window sits on top of
        /// the stack; ShowManagedWindows empties it.
        /// </summary>
        private Stack<SharpWindow> _hiddenWindows;

        public event VirtualDesktopEventHandler VirtualDesktopNameChanged;

        #endregion Members

        #region Constructors

        public VirtualDesktop()
            : this("")
        {
        }

        public VirtualDesktop(string name)
        {
            _managedWindows = new List<SharpWindow>();
            _hiddenWindows = new Stack<SharpWindow>();
            this._name = name;
        }

        #endregion Constructors

        #region Properties

        public List<SharpWindow> ManagedWindows
        {
            get
            {
                // The lock covers only the return of the reference; callers get the live list, not
                // a copy.
                lock (_managedWindows)
                {
                    return _managedWindows;
                }
            }
        }

        public string VirtualDesktopName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                this.OnVirtualDesktopNameChanged(new VirtualDesktopEventArgs(this));
            }
        }

        #endregion Properties

        #region Methods

        private void OnVirtualDesktopNameChanged(VirtualDesktopEventArgs e)
        {
            if (VirtualDesktopNameChanged != null)
            {
                VirtualDesktopNameChanged(this, e);
            }
        }

        /// <summary>
        /// Ignores the window's own -1 because the search starts at 0. Example: orders 1 and 3 give
        /// the window order 4.
        /// </summary>
        private void SetLastInWindowOrder(SharpWindow unassignedWindow)
        {
            int maxWindowOrder = 0;

            // Find max window order
            foreach (SharpWindow tempWindow in ManagedWindows)
            {
                if (tempWindow.WindowOrder > maxWindowOrder)
                {
                    maxWindowOrder = tempWindow.WindowOrder;
                }
            }

            // Set last order for the undefined window
            unassignedWindow.WindowOrder = maxWindowOrder + 1;
        }

        public SharpWindow FindManagedWindowByHandle(IntPtr hWnd)
        {
            foreach (SharpWindow sWindow in ManagedWindows)
            {
                if (sWindow.Handle == hWnd)
                    return sWindow;
            }

            return null;
        }

        public void HideManagedWindows()
        {
            // Start with the topmost window
            IntPtr tempWindow = User32.GetWindow(User32.GetDesktopWindow(), GetWindowCmd.GW_CHILD);
            int hiddenAmount = 0;

            // While we haven't managed to hide all windows, down to the bottom of the z-order
            while (hiddenAmount != ManagedWindows.Count && tempWindow != IntPtr.Zero)
            {
                // Look for the current window in our list.
                SharpWindow sWindow = this.FindManagedWindowByHandle(tempWindow);
                // The next handle is read before the window is hidden, so the walk continues from
                // that window's place.
                tempWindow = User32.GetWindow(tempWindow, GetWindowCmd.GW_HWNDNEXT);

                if (sWindow != null)
                {
                    // We need to hide the window, and push it onto a stack to save it's z-order
                    sWindow.HideWindow();
                    _hiddenWindows.Push(sWindow);
                    hiddenAmount++;
                }
            }
        }

        /// <summary>
        /// Adds the other desktop's windows that are not already present by handle; both desktops
        /// then share the same SharpWindow objects, and vd is left unchanged.
        /// </summary>
        public void Merge(VirtualDesktop vd)
        {
            foreach (SharpWindow sWindow in vd.ManagedWindows)
            {
                if (this.FindManagedWindowByHandle(sWindow.Handle) == null)
                {
                    ManagedWindows.Add(sWindow);
                }
            }
        }

        /// <summary>
        /// Each pass i gives the value i to the window with the smallest order at or above i, and
        /// breaks after one window so that duplicates are split over passes. Example: orders 2, 5
        /// and -1 first become 2, 5 and 6, then 1, 2 and 3.
        /// </summary>
        public void ReorganizeWindowOrder()
        {
            int currentMax;
            int amountOfWindows = ManagedWindows.Count;

            for (int i = 1; i < amountOfWindows + 1; i++)
            {
                foreach (SharpWindow tempWindow in ManagedWindows)
                {
                    if (tempWindow.WindowOrder == -1)
                    {
                        this.SetLastInWindowOrder(tempWindow);
                    }
                }

                currentMax = Int32.MaxValue;

                foreach (SharpWindow tempWindow in ManagedWindows)
                {
                    if (tempWindow.WindowOrder <= currentMax && tempWindow.WindowOrder >= i)
                    {
                        currentMax = tempWindow.WindowOrder;
                    }
                }

                foreach (SharpWindow tempWindow in ManagedWindows)
                {
                    if (tempWindow.WindowOrder == currentMax)
                    {
                        tempWindow.WindowOrder = i;
                        break;
                    }
                }
            }
        }

        public void ShowManagedWindows()
        {
            int amountOfWindows = ManagedWindows.Count;
            // Only orders 1..n are shown, so ReorganizeWindowOrder must have run first for every
            // window to appear.
            for (int i = 1; i <= amountOfWindows; i++)
            {
                foreach (SharpWindow sWindow in ManagedWindows)
                {
                    if (sWindow.WindowOrder == i)
                    {
                        sWindow.ShowWindow();
                    }
                }
            }

            // Reset the top window
            while (_hiddenWindows.Count != 0)
            {
                SharpWindow tempWindow = _hiddenWindows.Pop();
                // Each popped window lay just below the one now on top of the stack when they were
                // hidden, so it is placed relative to that window, rebuilding the stacking from
                // the bottom up.
                if (_hiddenWindows.Count != 0)
                {
                    SharpWindow nextWindow = _hiddenWindows.Peek();
                    tempWindow.SetZOrderPosition(nextWindow);
                }
                else // It's the last window, we gotta focus it as well
                {
                    // The last window popped is the first one hidden, the topmost, so it also gets
                    // focus.
                    tempWindow.Focus();
                }
            }
        }

        #endregion Methods
    }
}
