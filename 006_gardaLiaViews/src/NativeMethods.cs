/*
 * Declares the user32 constants, structures and P/Invoke signatures used to read and change window
 * styles, window position and monitor bounds, and to flash a taskbar button. The LongPtr wrappers
 * choose 64-bit or 32-bit entry points by pointer size.
 */
using System;
using System.Runtime.InteropServices;

namespace gardaLia.Views
{
    /// <summary>
    /// The user32 calls BaseWindow uses for full screen and WindowEM uses for flashing.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// These are indexes for Get/SetWindowLongPtr: -16 selects the window style and -20 the
        /// extended style.
        /// </summary>
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// With this flag, MonitorFromWindow returns the nearest monitor even for a window that is
        /// on none.
        /// </summary>
        public const int MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// SetWindowPos flags: keep the Z-order, do not activate the window, and recompute the
        /// frame after a style change.
        /// </summary>
        public const uint SWP_NOZORDER = 0x0004;
        public const uint SWP_NOACTIVATE = 0x0010;
        public const uint SWP_FRAMECHANGED = 0x0020;
        /// <summary>
        /// FLASHW_ALL flashes both the caption and the taskbar button. TIMERNOFG keeps flashing
        /// until the window comes to the foreground.
        /// </summary>
        public const uint FLASHW_ALL = 3;
        public const uint FLASHW_TIMERNOFG = 12;

        /// <summary>
        /// WS_CAPTION and WS_THICKFRAME belong to the GWL_STYLE value, and the WS_EX_ members to
        /// GWL_EXSTYLE. Masking a value with a member from the other group changes unrelated bits.
        /// </summary>
        [Flags]
        public enum WindowStyles : uint
        {
            WS_CAPTION = 0x00C00000,
            WS_THICKFRAME = 0x00040000,
            WS_EX_DLGMODALFRAME = 0x00000001,
            WS_EX_WINDOWEDGE = 0x00000100,
            WS_EX_CLIENTEDGE = 0x00000200,
            WS_EX_STATICEDGE = 0x00020000
        }

        /// <summary>
        /// Matches the Win32 RECT layout, so it can be marshalled directly by GetWindowRect and
        /// inside MONITORINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left, Top, Right, Bottom;

            public RECT(double left, double top, double right, double bottom)
            {
                // The double constructor truncates toward zero, so 10.7 becomes 10 and -0.5
                // becomes 0.
                Left = (int)left; Top = (int)top; Right = (int)right; Bottom = (int)bottom;
            }

            public int X => Left;
            public int Y => Top;
            /// <summary>
            /// Right and Bottom are exclusive, so RECT(0,0,1920,1080) is 1920 by 1080.
            /// </summary>
            public int Width => Right - Left;
            public int Height => Bottom - Top;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            /// <summary>
            /// cbSize must hold the struct's size before GetMonitorInfo is called.
            /// </summary>
            public int cbSize;
            /// <summary>
            /// rcMonitor covers the whole monitor, while rcWork leaves out the taskbar and docked
            /// bars.
            /// </summary>
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FLASHWINFO
        {
            /// <summary>
            /// WindowEM fills cbSize with Marshal.SizeOf after setting the other fields.
            /// </summary>
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            /// <summary>
            /// uCount is the number of flashes, and a dwTimeout of 0 uses the default cursor blink
            /// rate.
            /// </summary>
            public uint uCount;
            public uint dwTimeout;
        }

        /// <summary>
        /// Returns the outer window bounds in screen coordinates. On false, the error is available
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        // GetWindowLongPtr/SetWindowLongPtr exist in 64-bit user32 only.
        public static IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex) =>
            IntPtr.Size == 8 ? GetWindowLongPtr64(hWnd, nIndex) : new IntPtr(GetWindowLong32(hWnd, nIndex));

        /// <summary>
        /// In a 32-bit process IntPtr is 32 bits wide, so ToInt32 loses no bits.
        /// </summary>
        public static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong) =>
            IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, nIndex, dwNewLong) : new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));

        /// <summary>
        /// The returned handle is what GetMonitorInfo expects.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);

        /// <summary>
        /// CharSet.Auto picks the wide entry point, and MONITORINFO holds no strings, so its size
        /// is the same either way.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// X and Y are the new position and cx and cy the new size, all in device pixels. The SWP_
        /// flags choose which of these, and which other effects, are applied.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// The return value reports whether the window was active before the call, not whether the
        /// call succeeded.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
    }
}
