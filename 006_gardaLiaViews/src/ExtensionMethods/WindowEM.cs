using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace gardaLia.Views.ExtensionMethods
{
    public static class WindowEM
    {
        private static readonly FieldInfo ShowingAsDialogField =
            typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// True while the window is shown with ShowDialog.
        /// </summary>
        public static bool IsModal(this Window window)
        {
            return window != null && ShowingAsDialogField?.GetValue(window) is bool modal && modal;
        }

        /// <summary>
        /// Follows the modal windows owned by window down to the last one; window itself when it
        /// owns none.
        /// </summary>
        public static Window FindTopModalWindow(this Window window)
        {
            if (window == null)
                return null;
            var modal = window.OwnedWindows.Cast<Window>().LastOrDefault(w => w.IsVisible && IsModal(w));
            return modal == null ? window : FindTopModalWindow(modal);
        }

        /// <summary>
        /// Sets the owner only when it is another window that has been shown (WPF refuses others).
        /// </summary>
        public static void SetOwner(this Window window, Window owner)
        {
            if (window == null || owner == null || owner == window)
                return;
            if (new WindowInteropHelper(owner).Handle == IntPtr.Zero)
                return;
            window.Owner = owner;
        }

        /// <summary>
        /// Flashes the taskbar button until the window comes to the foreground.
        /// </summary>
        public static void FlashWindowEx(this Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
                return;
            var info = new NativeMethods.FLASHWINFO
            {
                hwnd = hwnd,
                dwFlags = NativeMethods.FLASHW_ALL | NativeMethods.FLASHW_TIMERNOFG,
                uCount = uint.MaxValue,
                dwTimeout = 0
            };
            info.cbSize = (uint)Marshal.SizeOf(info);
            NativeMethods.FlashWindowEx(ref info);
        }
    }
}
