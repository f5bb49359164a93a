/*
 * Exposes failures from the native block-list manager as .NET events. ErrorCallback receives each
 * native error report. Offline rejections go to CoreService. Other reports have their item id
 * turned into a string, and the event matching the response is raised; for add, edit and delete
 * errors CoreService is also told which item changed. Each event keeps its handlers in a private
 * delegate field that the accessors rewrite under a lock, and the callback invokes those same
 * fields directly.
 */
namespace gardaLia.Engine
{
    using gardaLia.Engine.Service.Core;
    using System;
    using System.Runtime.CompilerServices;

    public partial class BlockListManager
    {
        private unsafe IstiBlockListManager* m_blockListManager;
        /// <summary>
        /// Handler whose Delegate signature matches ErrorCallback's parameter list.
        /// </summary>
        private BlockListErrorSignalHandler m_errorCallback;
        /// <summary>
        /// Handler lists for the six events; each stays null until a handler is added and again
        /// once the last one is removed.
        /// </summary>
        private Action m_blockedItemAddError;
        private Action m_blockedItemEditError;
        private Action m_blockedItemDeleteError;
        private Action m_blockedNumberExistsError;
        private Action m_blockListFullError;
        private Action m_blockedItemDenied;

        public event Action BlockedItemAddError
        {
            // Synchronized locks on this instance, so two threads adding or removing at once
            // cannot overwrite each other's change to the field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine builds a new list; adding the same handler twice makes it run
                // twice per raise.
                this.m_blockedItemAddError = (Action)Delegate.Combine(this.m_blockedItemAddError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Delegate.Remove drops the last matching entry; removing a handler that was never
                // added leaves the list unchanged.
                this.m_blockedItemAddError = (Action)Delegate.Remove(this.m_blockedItemAddError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockedItemAddError()
        {
            // Copying the field to a local before the null check means a handler removed on
            // another thread in between cannot cause a null call; every raise method and the
            // callback use this pattern.
            Action blockedItemAddError = this.m_blockedItemAddError;
            if (blockedItemAddError != null)
            {
                blockedItemAddError();
            }
        }

        public event Action BlockedItemEditError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_blockedItemEditError = (Action)Delegate.Combine(this.m_blockedItemEditError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_blockedItemEditError = (Action)Delegate.Remove(this.m_blockedItemEditError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockedItemEditError()
        {
            Action blockedItemEditError = this.m_blockedItemEditError;
            if (blockedItemEditError != null)
            {
                blockedItemEditError();
            }
        }

        public event Action BlockedItemDeleteError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_blockedItemDeleteError = (Action)Delegate.Combine(this.m_blockedItemDeleteError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_blockedItemDeleteError = (Action)Delegate.Remove(this.m_blockedItemDeleteError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockedItemDeleteError()
        {
            Action blockedItemDeleteError = this.m_blockedItemDeleteError;
            if (blockedItemDeleteError != null)
            {
                blockedItemDeleteError();
            }
        }

        public event Action BlockedNumberExistsError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_blockedNumberExistsError = (Action)Delegate.Combine(this.m_blockedNumberExistsError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_blockedNumberExistsError = (Action)Delegate.Remove(this.m_blockedNumberExistsError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockedNumberExistsError()
        {
            Action blockedNumberExistsError = this.m_blockedNumberExistsError;
            if (blockedNumberExistsError != null)
            {
                blockedNumberExistsError();
            }
        }

        public event Action BlockListFullError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_blockListFullError = (Action)Delegate.Combine(this.m_blockListFullError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_blockListFullError = (Action)Delegate.Remove(this.m_blockListFullError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockListFullError()
        {
            Action blockListFullError = this.m_blockListFullError;
            if (blockListFullError != null)
            {
                blockListFullError();
            }
        }

        public event Action BlockedItemDenied
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_blockedItemDenied = (Action)Delegate.Combine(this.m_blockedItemDenied, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_blockedItemDenied = (Action)Delegate.Remove(this.m_blockedItemDenied, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_BlockedItemDenied()
        {
            Action blockedItemDenied = this.m_blockedItemDenied;
            if (blockedItemDenied != null)
            {
                blockedItemDenied();
            }
        }

        /// <summary>
        /// Entry point for native error reports. An offline rejection is handled first and alone:
        /// CoreService reports the offline save error, no block-list event is raised and itemID is
        /// never read.
        /// </summary>
        private unsafe void ErrorCallback(IstiBlockListManager.Response response, stiHResult hResult, uint requestID, std.cp* itemID)
        {
            if (hResult == stiHResult.stiRESULT_OFFLINE_ACTION_NOT_ALLOWED)
            {
                CoreService.RaiseOfflineModeSaveError();
            }
            else
            {
                // new string(char*) copies characters up to the first null, so the managed id no
                // longer depends on the native memory once this line returns.
                string blockedItemDisplayId = new string(Module1.ask((std.fq*)itemID));
                switch (response)
                {
                    // Add, edit and delete failures each raise their own event and then pass the
                    // item id to RaiseBlockedItemsChanged, so blocked-item listeners hear about
                    // the item even though the change failed.
                    case IstiBlockListManager.Response.eBLOCK_ADD_ERROR:
                    {
                        Action blockedItemAddError = this.m_blockedItemAddError;
                        if (blockedItemAddError != null)
                        {
                            blockedItemAddError();
                        }
                        CoreService.RaiseBlockedItemsChanged(blockedItemDisplayId);
                        break;
                    }
                    case IstiBlockListManager.Response.eBLOCK_EDIT_ERROR:
                    {
                        Action blockedItemEditError = this.m_blockedItemEditError;
                        if (blockedItemEditError != null)
                        {
                            blockedItemEditError();
                        }
                        CoreService.RaiseBlockedItemsChanged(blockedItemDisplayId);
                        break;
                    }
                    case IstiBlockListManager.Response.eBLOCK_DELETE_ERROR:
                    {
                        Action blockedItemDeleteError = this.m_blockedItemDeleteError;
                        if (blockedItemDeleteError != null)
                        {
                            blockedItemDeleteError();
                        }
                        CoreService.RaiseBlockedItemsChanged(blockedItemDisplayId);
                        break;
                    }
                    // A number already in the list raises its own event, with no change notice.
                    case IstiBlockListManager.Response.eNUMBER_ALREADY_IN_LIST:
                        this.m_blockedNumberExistsError?.Invoke();
                        break;

                    // A denial raises only BlockedItemDenied, with no change notice and no log
                    // entry.
                    case IstiBlockListManager.Response.eDENIED:
                    {
                        Action blockedItemDenied = this.m_blockedItemDenied;
                        if (blockedItemDenied != null)
                        {
                            blockedItemDenied();
                            break;
                        }
                        break;
                    }
                    // Any other response is only logged with its numeric value; for example a
                    // response of 7 logs "Unexpected error from block list manager 7".
                    default:
                        Logger.TraceError(string.Format("Unexpected error from block list manager {0}", (int)response));
                        break;
                }
            }
            // Keeps the manager reachable until the callback has finished reading its handler
            // fields.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Same parameter list as BlockListErrorSignalHandler.Delegate and as ErrorCallback.
        /// </summary>
        private unsafe delegate void ErrorDelegate(IstiBlockListManager.Response response, stiHResult hResult, uint requestID, std.cp* itemID);
    }
}
