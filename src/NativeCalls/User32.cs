/*
 * P/Invoke declarations for user32.dll: window state, showing, focus, z order, enumeration, size
 * and position, title text, drawing into a device context, message sending, and window or class
 * data. The wrappers GetWindowLongPtr and GetClassLongPtr pick an export by process bitness,
 * because the Ptr exports exist only in 64-bit user32, while a 32-bit process has to use the plain
 * Long functions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SharpDesktop.NativeCalls
{
    public static class User32
    {
        #region Windows

        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, GetWindowCmd uCmd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// EnumWindows calls the delegate once for each top-level window, and returning false from
        /// the callback stops the walk early.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// The rectangle is in screen coordinates. The call returns false and leaves lpRect
        /// unchanged when the handle is not a window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// The length excludes the terminating null, so the buffer for GetWindowText needs one more
        /// char. nMaxCount counts that null: with a length of 5, pass 6 to get all 5 chars.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        /// <summary>
        /// PrintWindow draws the window into hdcBlt even when it is covered, and returns false when
        /// it fails.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

        #endregion Windows

        #region Messages

        /// <summary>
        /// SendMessage waits until the target window has handled the message, so a window that has
        /// stopped responding blocks the caller. SendMessageTimeout returns zero when the timeout
        /// passes or the call fails.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, WM Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, uint uTimeout, out IntPtr lpdwResult);

        #endregion Messages

        #region Styles

        /// <summary>
        /// IntPtr.Size is 8 only in a 64-bit process. With a size of 4, the 32-bit GetWindowLong
        /// result is widened into an IntPtr, because calling the missing GetWindowLongPtr export
        /// would throw EntryPointNotFoundException.
        /// </summary>
        public static IntPtr GetWindowLongPtr(IntPtr hWnd, GWL nIndex)
        {
            if (IntPtr.Size == 8)
            {
                return GetWindowLongPtr64(hWnd, nIndex);
            }
            return new IntPtr(GetWindowLong32(hWnd, nIndex));
        }

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, GWL nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, GWL nIndex);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong);

        /// <summary>
        /// The alpha and colour key take effect only on a window whose extended style already
        /// includes the layered flag. bAlpha runs from 0, fully transparent, to 255, opaque.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetLayeredWindowAttributes(IntPtr hwnd, uint crKey, byte bAlpha, LayeredWindowAttributeFlags dwFlags);

        /// <summary>
        /// Picks the export by process bitness in the same way as GetWindowLongPtr above.
        /// </summary>
        public static IntPtr GetClassLongPtr(IntPtr hWnd, GetClassLongPtr nIndex)
        {
            if (IntPtr.Size == 8)
            {
                return GetClassLongPtr64(hWnd, nIndex);
            }
            return new IntPtr(GetClassLong32(hWnd, nIndex));
        }

        [DllImport("user32.dll", EntryPoint = "GetClassLongPtr")]
        private static extern IntPtr GetClassLongPtr64(IntPtr hWnd, GetClassLongPtr nIndex);

        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        private static extern int GetClassLong32(IntPtr hWnd, GetClassLongPtr nIndex);

        #endregion Styles
    }
}
