/*
 * Saves the application-wide mouse override and sets the wait cursor when created, then restores
 * the saved cursor on Dispose. Wrapping Show in a using block restores the cursor even when an
 * exception is thrown, and nested instances restore correctly only when disposed in reverse order.
 */
using System;
using System.Windows.Input;

namespace gardaLia.Views.Cursors
{
    public class WaitCursor : IDisposable
    {
        private WaitCursor()
        {
            CurrentCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
        }

        public Cursor CurrentCursor { get; }

        public static IDisposable Show()
        {
            return new WaitCursor();
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = CurrentCursor;
        }
    }
}
