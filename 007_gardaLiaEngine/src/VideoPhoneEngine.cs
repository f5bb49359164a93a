/*
 * Singleton that holds the native videophone engine pointer and the manager objects built around
 * it. Instance is created once, during type initialization, through the private constructor.
 * Pointer reads the native engine from that instance. Destroy clears the field before destroying
 * the engine, so Pointer returns null from then on. A static NativeCrash event passes exceptions
 * from RaiseNativeCrash to subscribers.
 */
namespace gardaLia.Engine
{
    using gardaLia.Engine.Service.Core;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    public partial class VideoPhoneEngine
    {
        private bool _VRCLEnabled = false;
        public ContactManager Contacts;
        private unsafe IstiVideophoneEngine* m_pVPE;
        /// <summary>
        /// Static, so crash subscribers are shared process-wide rather than tied to an instance.
        /// </summary>
        private static Action<Exception> s_nativeCrash;

        private VideoPhoneEngine()
        {
        }

        public static unsafe IstiVideophoneEngine* Pointer()
        {
            return Instance.m_pVPE;
        }

        public static event Action<Exception> NativeCrash
        {
            // On static accessors Synchronized locks on the type, so adds and removes from
            // different threads are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                s_nativeCrash = (Action<Exception>)Delegate.Combine(s_nativeCrash, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                s_nativeCrash = (Action<Exception>)Delegate.Remove(s_nativeCrash, value);
            }
        }

        [SpecialName]
        protected static void raise_NativeCrash(Exception value0)
        {
            Action<Exception> nativeCrash = VideoPhoneEngine.s_nativeCrash;
            if (nativeCrash != null)
            {
                nativeCrash(value0);
            }
        }

        public unsafe void Destroy()
        {
            IstiVideophoneEngine* m_pVPE = this.m_pVPE;
            // The field is cleared before the native destroy call, so the instance no longer hands
            // out the pointer even if DestroyVideophoneEngine throws.
            this.m_pVPE = null;
            Module1.DestroyVideophoneEngine(m_pVPE);
            GC.KeepAlive(this);
        }

        public bool VRCLEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this._VRCLEnabled;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this._VRCLEnabled = value;
            }
        }

        public static readonly VideoPhoneEngine Instance = new VideoPhoneEngine();
        public FavoritesManager Favorites;
        public CallHistoryManager CallHistory;
        public BlockListManager BlockList;
        public MessageManager Messages;
        
        public delegate stiHResult EngineCallBackDelegate(int n32MessageParam, uint EventParam, uint pParam);

        /// <summary>
        /// Behaves like raise_NativeCrash but is internal, so other engine types can raise it; with
        /// no subscribers the exception is simply dropped.
        /// </summary>
        internal static void RaiseNativeCrash(Exception ex)
        {
            Action<Exception> nativeCrash = VideoPhoneEngine.s_nativeCrash;
            if (nativeCrash != null)
            {
                nativeCrash(ex);
            }
        }
    }
}
