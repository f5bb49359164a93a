/*
 * Wraps SetThreadExecutionState: start asks Windows to keep the system and display awake, stop
 * returns to the normal timeouts, and IsBlocked records which of the two was called last.
 */
using System;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// Keeps the screen saver and display sleep off while a call rings or is up.
    /// </summary>
    public static class ScreenSaver
    {
        private const uint ES_CONTINUOUS = 0x80000000, ES_SYSTEM_REQUIRED = 0x1, ES_DISPLAY_REQUIRED = 0x2;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static bool IsBlocked { get; private set; }

        public static void BlockScreensaverStart()
        {
            IsBlocked = true;
            SetState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }

        public static void BlockScreensaverStop()
        {
            IsBlocked = false;
            // ES_CONTINUOUS alone clears the earlier requirements; calls do not nest, so one stop
            // undoes any number of starts.
            SetState(ES_CONTINUOUS);
        }

        private static void SetState(uint flags)
        {
            // On other platforms the native call is skipped, but IsBlocked still changes.
            if (OperatingSystem.IsWindows())
                SetThreadExecutionState(flags);
        }
    }
}
