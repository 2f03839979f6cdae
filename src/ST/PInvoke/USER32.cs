/*
 * Declares the user32 calls, structs and constants used to find, list, measure, restore and
 * capture windows, plus two managed helpers around GetWindowRect and GetWindowPlacement. The
 * structs use sequential layout so they marshal as their Win32 counterparts.
 */
namespace ST.PInvoke
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;

    public static class USER32
    {
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>
        /// Makes GetWindow return the window just above in Z order, and zero once the top is
        /// reached.
        /// </summary>
        public const uint GW_HWNDPREV = 3;
        /// <summary>
        /// Restores a minimised or maximised window to its normal size and place.
        /// </summary>
        public const int SW_RESTORE = 9;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CURSORINFO
        {
            /// <summary>
            /// Must hold the struct's size before GetCursorInfo is called.
            /// </summary>
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public POINT ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            /// <summary>
            /// A bool field marshals as a 4-byte Win32 BOOL by default, which keeps the offsets
            /// that follow right.
            /// </summary>
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            /// <summary>
            /// GetIconInfo creates both bitmaps; the caller owns them and frees them with
            /// DeleteObject.
            /// </summary>
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            /// <summary>
            /// right and bottom are exclusive, so Width and Height are plain differences: left 10
            /// and right 110 give a width of 100.
            /// </summary>
            public int right;
            public int bottom;

            public int Width { get { return right - left; } }
            public int Height { get { return bottom - top; } }
            public Point Location { get { return new Point(left, top); } }

            /// <summary>
            /// Rectangle.Right is X + Width, so this conversion and the one back through Width and
            /// Height give the same rectangle.
            /// </summary>
            public static implicit operator RECT(Rectangle r)
            {
                return new RECT { left = r.Left, top = r.Top, right = r.Right, bottom = r.Bottom };
            }
        }

        /// <summary>
        /// Only three showCmd values are named; any other value still compares unequal to
        /// Minimized.
        /// </summary>
        public enum ShowWindowCommands : int
        {
            Hide = 0,
            Normal = 1,
            Minimized = 2,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// GetWindowPlacement needs this set to the struct's size; GetWindowPlacementCS sets
            /// it.
            /// </summary>
            public int length;
            public int flags;
            public ShowWindowCommands showCmd;
            public POINT ptMinPosition;
            public POINT ptMaxPosition;
            public RECT rcNormalPosition;
        }

        /// <summary>
        /// Either string may be null to match any class or title; the result is zero when no window
        /// matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Writes at most nMaxCount-1 characters plus a terminator and returns the count written, 0
        /// for an empty title.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SetWindowText(IntPtr hWnd, string lpString);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool GetCursorInfo(out CURSORINFO pci);

        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        /// <summary>
        /// SetLastError lets GetWindowRectangle read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// The callback runs once for each top-level window; returning false from it stops the
        /// enumeration.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// With nFlags 0 the window draws its whole area, frame included, into hdcBlt; the result
        /// is false on failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PrintWindow(IntPtr hWnd, IntPtr hdcBlt, uint nFlags);

        /// <summary>
        /// The window's rectangle in screen coordinates; a window that is gone throws the
        /// Win32Exception of GetWindowRect's error (6, invalid handle).
        /// </summary>
        public static Rectangle GetWindowRectangle(IntPtr hWnd)
        {
            RECT r;
            if (!GetWindowRect(hWnd, out r))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            return new Rectangle(r.left, r.top, r.Width, r.Height);
        }

        public static bool GetWindowPlacementCS(IntPtr hWnd, out WINDOWPLACEMENT placement)
        {
            // A new struct starts zeroed, and length is set from Marshal.SizeOf because
            // GetWindowPlacement fails when length is wrong.
            placement = new WINDOWPLACEMENT();
            placement.length = Marshal.SizeOf(placement);
            return GetWindowPlacement(hWnd, ref placement);
        }
    }
}
