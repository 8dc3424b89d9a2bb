/*
 * Declares Win32 constants, structures and callback signatures with the values and layouts of the
 * Windows API, for use with platform-invoke calls such as the User32 walk of the window z-order.
 * The flag enums can be combined with OR. The structs rely on C#'s default sequential layout so
 * that their fields line up with the native ones.
 */
using System;

namespace SharpDesktop.NativeCalls
{
    #region Enums

    public enum WM : uint
    {
        WM_PAINT = 0x000F
    }

    [Flags]
    public enum SendMessageTimeoutFlags : uint
    {
        SMTO_NORMAL = 0x0000,
        SMTO_BLOCK = 0x0001,
        SMTO_ABORTIFHUNG = 0x0002,
        SMTO_NOTIMEOUTIFNOTHUNG = 0x0008
    }

    public enum GetWindowCmd : uint
    {
        GW_HWNDFIRST = 0,
        GW_HWNDLAST = 1,
        GW_HWNDNEXT = 2,
        GW_HWNDPREV = 3,
        GW_OWNER = 4,
        /// <summary>
        /// GW_CHILD on the desktop window returns the topmost top-level window, and GW_HWNDNEXT
        /// then steps down the z-order.
        /// </summary>
        GW_CHILD = 5,
        GW_ENABLEDPOPUP = 6,
    }

    [Flags]
    public enum MenuItemInfoMask : uint
    {
        MIIM_STATE = 0x00000001,
        MIIM_ID = 0x00000002,
        MIIM_SUBMENU = 0x00000004,
        MIIM_CHECKMARKS = 0x00000008,
        MIIM_TYPE = 0x00000010,
        MIIM_DATA = 0x00000020,
        MIIM_STRING = 0x00000040,
        MIIM_BITMAP = 0x00000080,
        MIIM_FTYPE = 0x00000100
    }

    /// <summary>
    /// Several members are zero and only mean that a bit is absent, so a bitwise test cannot detect
    /// them; MFS_DISABLED is an alias of MFS_GRAYED.
    /// </summary>
    [Flags]
    public enum MenuItemState : long
    {
        MFS_GRAYED = 0x00000003L,
        MFS_DISABLED = MFS_GRAYED,
        MFS_CHECKED = 0x00000008L,
        MFS_HILITE = 0x00000080L,
        MFS_ENABLED = 0x00000000L,
        MFS_UNCHECKED = 0x00000000L,
        MFS_UNHILITE = 0x00000000L,
        MFS_DEFAULT = 0x00001000L,
    }

    [Flags]
    public enum MenuItemType : long
    {
        MFT_STRING = 0L,
        MFT_BITMAP = 0x00000004L,
        MFT_MENUBARBREAK = 0x00000020L,
        MFT_MENUBREAK = 0x00000040L,
        MFT_OWNERDRAW = 0x00000100L,
        MFT_RADIOCHECK = 0x00000200L,
        MFT_SEPARATOR = 0x00000800L,
        // New versions of windows (95,NT4) support the following
        MFT_RIGHTORDER = 0x00002000L,
        MFT_RIGHTJUSTIFY = 0x4000L
    }

    public enum WindowShowStyle
    {
        Hide = 0,
        Show = 5,
        Restore = 9
    }

    public enum GetClassLongPtr
    {
        /// <summary>
        /// Class and window-long indices are negative offsets into predefined data, unlike the
        /// non-negative offsets into extra bytes.
        /// </summary>
        GCL_HICON = -14
    }

    public enum GWL
    {
        GWL_EXSTYLE = -20
    }

    [Flags]
    public enum GWL_EX
    {
        WS_EX_TOOLWINDOW = 0x00000080,
        WS_EX_LAYERED = 0x00080000
    }

    [Flags]
    public enum LayeredWindowAttributeFlags : uint
    {
        LWA_ALPHA = 0x00000002
    }

    #endregion Enums

    #region Structs

    public struct WINDOWPLACEMENT
    {
        /// <summary>
        /// Win32 requires length to be set to the structure's size before the structure is passed
        /// to GetWindowPlacement.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINTAPI ptMinPosition;
        public POINTAPI ptMaxPosition;
        public RECT rcNormalPosition;
    }

    public struct POINTAPI
    {
        public int x;
        public int y;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    #endregion Structs

    #region Delegates

    /// <summary>
    /// Returning false stops the enumeration that calls it.
    /// </summary>
    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
    public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);

    #endregion Delegates
}
