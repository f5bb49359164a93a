using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Common
{
    /// <summary>
    /// Marks a class whose events are raised through UIBoundary.SafeInvoke.
    /// </summary>
    public interface IUIBoundary
    {
    }

    /// <summary>
    /// Raises an event handler by handler, each on the thread its target belongs to: a WPF
    /// DispatcherObject through its Dispatcher, an ISynchronizeInvoke through Invoke, others directly.
    /// </summary>
    public static class UIBoundary
    {
        private static bool _noWpf;

        public static void SafeInvoke(Delegate handler, params object[] args)
        {
            if (handler == null)
                return;
            foreach (Delegate d in handler.GetInvocationList())
            {
                if (d.Target is ISynchronizeInvoke sync && sync.InvokeRequired)
                    sync.Invoke(d, args);
                else if (NeedsDispatcher(d.Target))
                    DispatcherInvoke(d.Target, d, args);
                else
                    d.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// Raises the handler on the application's dispatcher when there is one and the caller is off
        /// its thread (WPF's command listeners are no DispatcherObject), else as SafeInvoke does.
        /// </summary>
        public static void InvokeOnApplicationThread(Delegate handler, params object[] args)
        {
            if (handler == null)
                return;
            try
            {
                if (!_noWpf && ApplicationDispatcherBeginInvoke(handler, args))
                    return;
            }
            catch (FileNotFoundException)
            {
                _noWpf = true;
            }
            SafeInvoke(handler, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ApplicationDispatcherBeginInvoke(Delegate handler, object[] args)
        {
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                return false;
            dispatcher.BeginInvoke(handler, args);
            return true;
        }

        private static bool NeedsDispatcher(object target)
        {
            if (target == null || _noWpf)
                return false;
            try
            {
                return OffDispatcherThread(target);
            }
            catch (FileNotFoundException)
            {
                // WindowsBase is absent (no WPF on this machine), so no target can be a DispatcherObject.
                _noWpf = true;
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool OffDispatcherThread(object target)
        {
            return target is System.Windows.Threading.DispatcherObject o && !o.CheckAccess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DispatcherInvoke(object target, Delegate d, object[] args)
        {
            ((System.Windows.Threading.DispatcherObject)target).Dispatcher.Invoke(d, args);
        }
    }
}
