/*
 * Wraps a native window handle and drives it through User32 calls: show, hide, focus, icon,
 * bounds, title, z-order and a snapshot. Show and hide first probe the window with
 * SendMessageTimeout, so a window that does not answer within a second is left as it is and the
 * call returns false. Of the instance fields only the handle is serialized; the hidden flag, order
 * value and liveness flag are marked NonSerialized. GetSnapshot chains several of these steps: it
 * makes the window nearly transparent, moves it off screen, prints it into a bitmap, then moves it
 * back.
 */
using System;
using System.Text;
using System.Drawing;
using System.Threading;
using SharpDesktop.NativeCalls;

namespace SharpDesktop
{
    [Serializable]
    public class SharpWindow
    {
        public const int WM_SYSCOMMAND = 0x112;
        public const int MF_SEPARATOR = 0x800;
        public const int MF_BYPOSITION = 0x400;
        public const int MF_STRING = 0;
        public const int IDM_EDITFUNDS = 1000;
        public const int IDM_ANALYZE = 1001;

        [NonSerialized]
        volatile bool _checkIsAlive;
        [NonSerialized]
        volatile bool _hidden;
        IntPtr _windowHandle;
        [NonSerialized]
        int _windowOrder;

        /// <summary>
        /// Reading asks User32.IsWindow about the handle on every call, so a destroyed window reads
        /// false. Writing stores into _checkIsAlive, which this getter does not consult.
        /// </summary>
        public bool CheckIsAlive
        {
            get
            {
                return User32.IsWindow(_windowHandle);
            }
            set
            {
                _checkIsAlive = value;
            }
        }

        public IntPtr Handle
        {
            get
            {
                return _windowHandle;
            }
        }

        public bool Hidden
        {
            get
            {
                return _hidden;
            }
        }
        public int WindowOrder
        {
            get
            {
                return _windowOrder;
            }
            set
            {
                _windowOrder = value;
            }
        }

        public SharpWindow(IntPtr hWnd)
        {
            _windowHandle = hWnd;
            // Starts at -1 until a caller assigns an order through WindowOrder.
            _windowOrder = -1;
            _checkIsAlive = true;
        }

        /// <summary>
        /// Uses a 1000 ms probe; if the window does not answer, it is neither hidden nor marked
        /// hidden, and the method returns false.
        /// </summary>
        bool HideWindowCore()
        {
            if (SendMessageTimeout(1000))
            {
                User32.ShowWindow(Handle, WindowShowStyle.Hide);
                _hidden = true;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Mirror of HideWindowCore: it shows the window and clears _hidden only when the probe
        /// succeeds.
        /// </summary>
        bool ShowWindowCore()
        {
            if (SendMessageTimeout(1000))
            {
                User32.ShowWindow(Handle, WindowShowStyle.Show);
                _hidden = false;
            }
            else
            {
                return false;
            }
            return true;
        }

        public void Focus()
        {
            User32.SetForegroundWindow(Handle);
        }
        /// <summary>
        /// Reads the icon stored on the window's class. A zero handle means the class has none, so
        /// null is returned rather than an Icon.
        /// </summary>
        public Icon GetWindowIcon()
        {
            IntPtr hIcn;

            hIcn = User32.GetClassLongPtr(Handle, GetClassLongPtr.GCL_HICON);
            if (hIcn == IntPtr.Zero)
            {
                return null;
            }
            else
            {
                return Icon.FromHandle(hIcn);
            }
        }
        public Rectangle GetWindowPosition()
        {
            RECT r = new RECT();

            User32.GetWindowRect(_windowHandle, ref r);

            // RECT holds edges, not a size: left 100 and right 900 give a width of 800.
            int wHeight = r.bottom - r.top;
            int wWidth = r.right - r.left;

            return new Rectangle(r.left, r.top, wWidth, wHeight);
        }
        public string GetWindowText()
        {
            int wLength;

            wLength = User32.GetWindowTextLength(_windowHandle);
            // One extra slot for the terminating null: a 12-character title gets capacity 13, so
            // all of it fits.
            StringBuilder wText = new StringBuilder(wLength + 1);
            User32.GetWindowText(_windowHandle, wText, wText.Capacity);

            return wText.ToString();
        }
        public bool HideWindow()
        {
            return HideWindowCore();
        }
        /// <summary>
        /// Sends message 0 (WM_NULL) with SMTO_ABORTIFHUNG. A nonzero result means the window's
        /// thread processed it within timeout milliseconds; a hung or closed window yields false.
        /// </summary>
        public bool SendMessageTimeout(uint timeout)
        {
            IntPtr res = IntPtr.Zero;

            return User32.SendMessageTimeout(_windowHandle, 0, IntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, timeout, out res) != IntPtr.Zero;
        }
        public bool ShowWindow()
        {
            return ShowWindowCore();
        }
        public Bitmap GetSnapshot()
        {
            IntPtr wExtLong;
            Int32 wWinHeight;
            Int32 wWinWidth;
            RECT wWinRect = new RECT();

            wExtLong = User32.GetWindowLongPtr(_windowHandle, GWL.GWL_EXSTYLE);
            // Adds WS_EX_LAYERED and sets alpha to 1 of 255, so the window is nearly invisible
            // while it is restored and brought to the front.
            User32.SetWindowLong(_windowHandle, GWL.GWL_EXSTYLE, wExtLong.ToInt32() | (int)GWL_EX.WS_EX_LAYERED);
            User32.SetLayeredWindowAttributes(_windowHandle, 0, 1, LayeredWindowAttributeFlags.LWA_ALPHA);
            User32.ShowWindow(_windowHandle, WindowShowStyle.Restore);
            User32.SetForegroundWindow(_windowHandle); // Set to top-level for 0-offset for window-coordinates
            User32.GetWindowRect(_windowHandle, ref wWinRect);
            wWinHeight = wWinRect.bottom - wWinRect.top;
            wWinWidth = wWinRect.right - wWinRect.left;
            // move it far away from the main Workspace 
            User32.MoveWindow(_windowHandle, wWinRect.left, -15000, wWinWidth, wWinHeight, true);
            // Restore the original extended style
            User32.SetWindowLong(_windowHandle, GWL.GWL_EXSTYLE, wExtLong.ToInt32());
            // Repaint the window
            User32.SendMessage(_windowHandle, WM.WM_PAINT, 0, 0);

            // The bitmap is sized from the rectangle read before the move, and the caller owns it.
            Bitmap wWinBitmap = new Bitmap(wWinWidth, wWinHeight); // To store the window-image
            Graphics gfxBeingCloned = Graphics.FromImage(wWinBitmap); // To draw the window onto

            IntPtr gfxB = gfxBeingCloned.GetHdc();
            // PrintWindow runs between a show and a hide. Both depend on the window answering the
            // probe, and the window is left hidden afterwards if it answered.
            ShowWindowCore();
            // Draws the window
            User32.PrintWindow(_windowHandle, gfxB, 0);
            HideWindowCore();
            // Move the window back where it is supposed to be
            User32.MoveWindow(_windowHandle, wWinRect.left, wWinRect.top, wWinWidth, wWinHeight, false); // Restore the window-position
            // The HDC must be released before the Graphics is disposed.
            gfxBeingCloned.ReleaseHdc();
            gfxBeingCloned.Dispose();
            // Blocks the calling thread for a second before returning.
            Thread.Sleep(1000);
            return wWinBitmap;
        }
        /// <summary>
        /// Places this window right after insertAfter in the z-order, passing its current rectangle
        /// so position and size are unchanged. An unresponsive window returns false without moving.
        /// </summary>
        public bool SetZOrderPosition(SharpWindow insertAfter)
        {
            if (SendMessageTimeout(1000) == false)
            {
                return false;
            }
            Rectangle r = GetWindowPosition();
            User32.SetWindowPos(Handle, insertAfter.Handle, r.X, r.Y, r.Width, r.Height, 0);
            return true;
        }

    }
}
