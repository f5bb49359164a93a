/*
 * Turns native contact-manager error reports into .NET events. ContactErrorCallback sends offline
 * failures to CoreService and raises ContactAddError, ContactEditError or ContactListImportError
 * for the matching responses. It logs delete failures as warnings and unknown responses as errors,
 * and drops two responses without any action. Handler lists live in private fields whose accessors
 * lock on the instance, and the callback invokes those fields directly.
 */
namespace gardaLia.Engine
{
    using gardaLia.Engine.Service.Core;
    using System;
    using System.Runtime.CompilerServices;

    public partial class ContactManager
    {
        private unsafe IstiContactManager* m_pContactManager;
        /// <summary>
        /// Handler whose Delegate signature matches ContactErrorCallback.
        /// </summary>
        private ContactErrorSignalHandler m_errorCallback;
        private Action m_contactAddError;
        private Action m_contactEditError;
        private Action m_contactListImportError;

        public event Action ContactAddError
        {
            // Synchronized locks on this instance for the read-modify-write of the handler field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Combine keeps duplicates, so a handler added twice runs twice.
                this.m_contactAddError = (Action)Delegate.Combine(this.m_contactAddError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_contactAddError = (Action)Delegate.Remove(this.m_contactAddError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_ContactAddError()
        {
            // The local copy protects the null check from a concurrent removal of the last
            // handler.
            Action contactAddError = this.m_contactAddError;
            if (contactAddError != null)
            {
                contactAddError();
            }
        }

        public event Action ContactEditError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_contactEditError = (Action)Delegate.Combine(this.m_contactEditError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_contactEditError = (Action)Delegate.Remove(this.m_contactEditError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_ContactEditError()
        {
            Action contactEditError = this.m_contactEditError;
            if (contactEditError != null)
            {
                contactEditError();
            }
        }

        public event Action ContactListImportError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_contactListImportError = (Action)Delegate.Combine(this.m_contactListImportError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_contactListImportError = (Action)Delegate.Remove(this.m_contactListImportError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_ContactListImportError()
        {
            Action contactListImportError = this.m_contactListImportError;
            if (contactListImportError != null)
            {
                contactListImportError();
            }
        }

        /// <summary>
        /// Callback for native contact results. The offline branch needs both an offline hResult
        /// and a non-success response; an offline hResult paired with eSUCCESS skips CoreService
        /// and reaches the switch, where eSUCCESS has no case and falls to the default log line.
        /// </summary>
        private void ContactErrorCallback(IstiContactManager.Response response, stiHResult hResult)
        {
            if (hResult == stiHResult.stiRESULT_OFFLINE_ACTION_NOT_ALLOWED && response != IstiContactManager.Response.eSUCCESS)
            {
                CoreService.RaiseOfflineModeSaveError();
            }
            else
            {
                switch (response)
                {
                    case IstiContactManager.Response.eCONTACT_ADD_ERROR:
                    {
                        Action contactAddError = this.m_contactAddError;
                        if (contactAddError != null)
                        {
                            contactAddError();
                        }
                        break;
                    }
                    case IstiContactManager.Response.eCONTACT_EDIT_ERROR:
                    {
                        Action contactEditError = this.m_contactEditError;
                        if (contactEditError != null)
                        {
                            contactEditError();
                        }
                        break;
                    }
                    // Delete failures raise no event; they only leave a warning in the log.
                    case IstiContactManager.Response.eCONTACT_DELETE_ERROR:
                        Logger.TraceWarning("The contact you deleted wasn't deleted correctly.");
                        break;

                    // These two responses are dropped with no event and no log entry.
                    case IstiContactManager.Response.eGROUP_EXISTS:
                    case IstiContactManager.Response.eNOT_AUTHENTICATED:
                        break;

                    // Automatic import failures map to ContactListImportError.
                    case IstiContactManager.Response.eAUTO_IMPORT_ERROR:
                    {
                        Action contactListImportError = this.m_contactListImportError;
                        if (contactListImportError != null)
                        {
                            contactListImportError();
                        }
                        break;
                    }
                    // For example a response value of 12 logs "Unexpected Contact error message
                    // 12".
                    default:
                        Logger.TraceError(string.Format("Unexpected Contact error message {0}", (int)response));
                        break;
                }
            }
            // Keeps the manager reachable until the handler fields have been read.
            GC.KeepAlive(this);
        }

        private delegate void ErrorDelegate(IstiContactManager.Response response, stiHResult hResult);
    }
}
