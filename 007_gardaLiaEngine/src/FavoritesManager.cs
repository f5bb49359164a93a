/*
 * Turns native favorite notifications into .NET events. AppNotifyCallback receives engine
 * messages: added, edited and removed messages hand EventParam to AddFavorite, EditFavorite and
 * RemoveFavorite. List-changed and list-set messages both raise UpdateFavoritesListEvent directly.
 * The callback returns 0 for every message, handled or not. Events keep their handler lists in
 * private fields behind synchronized accessors, and the raise methods copy a field to a local
 * before invoking it.
 */
namespace gardaLia.Engine
{
    using System;
    using System.Runtime.CompilerServices;

    public partial class FavoritesManager
    {
        /// <summary>
        /// Native contact manager that this class works against; its error handler is the contact
        /// type, so its errors arrive in the contact response shape.
        /// </summary>
        private unsafe IstiContactManager* m_pContactManager;
        private ContactErrorSignalHandler m_errorCallback;
        /// <summary>
        /// Add and edit handlers receive the Favorite object itself; remove handlers receive only a
        /// string.
        /// </summary>
        private Action<Favorite> m_addFavorite;
        private Action<Favorite> m_editFavorite;
        private Action<string> m_removeFavorite;
        private Action m_updateFavoritesList;
        private Action m_favoriteError;

        public event Action<Favorite> AddFavoriteEvent
        {
            // Synchronized locks on this instance, so concurrent subscribe and unsubscribe calls
            // cannot lose an update to the field.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Delegate.Combine allows duplicates, so subscribing the same handler twice makes
                // it fire twice.
                this.m_addFavorite = (Action<Favorite>)Delegate.Combine(this.m_addFavorite, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Removing a handler that is not subscribed leaves the field as it was.
                this.m_addFavorite = (Action<Favorite>)Delegate.Remove(this.m_addFavorite, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_AddFavoriteEvent(Favorite value0)
        {
            // Copying to a local first avoids invoking a field that another thread has just set to
            // null.
            Action<Favorite> addFavorite = this.m_addFavorite;
            if (addFavorite != null)
            {
                addFavorite(value0);
            }
        }

        public event Action<Favorite> EditFavoriteEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_editFavorite = (Action<Favorite>)Delegate.Combine(this.m_editFavorite, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_editFavorite = (Action<Favorite>)Delegate.Remove(this.m_editFavorite, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_EditFavoriteEvent(Favorite value0)
        {
            Action<Favorite> editFavorite = this.m_editFavorite;
            if (editFavorite != null)
            {
                editFavorite(value0);
            }
        }

        public event Action<string> RemoveFavoriteEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_removeFavorite = (Action<string>)Delegate.Combine(this.m_removeFavorite, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_removeFavorite = (Action<string>)Delegate.Remove(this.m_removeFavorite, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_RemoveFavoriteEvent(string value0)
        {
            Action<string> removeFavorite = this.m_removeFavorite;
            if (removeFavorite != null)
            {
                removeFavorite(value0);
            }
        }

        public event Action UpdateFavoritesListEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_updateFavoritesList = (Action)Delegate.Combine(this.m_updateFavoritesList, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_updateFavoritesList = (Action)Delegate.Remove(this.m_updateFavoritesList, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_UpdateFavoritesListEvent()
        {
            Action updateFavoritesList = this.m_updateFavoritesList;
            if (updateFavoritesList != null)
            {
                updateFavoritesList();
            }
        }

        public event Action FavoriteError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_favoriteError = (Action)Delegate.Combine(this.m_favoriteError, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_favoriteError = (Action)Delegate.Remove(this.m_favoriteError, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected void raise_FavoriteError()
        {
            Action favoriteError = this.m_favoriteError;
            if (favoriteError != null)
            {
                favoriteError();
            }
        }

        public void MoveFavorite(Favorite favorite, int index)
        {
 
        }

        /// <summary>
        /// Dispatch point for engine messages about favorites; EventParam carries the value that
        /// the add, edit and remove helpers receive.
        /// </summary>
        internal unsafe stiHResult AppNotifyCallback(
            EstiCmMessage n32MessageParam,
            uint EventParam,
            uint pParam)
        {
            switch (n32MessageParam)
            {
                // Individual changes go through helper methods that take EventParam, unlike the
                // list-wide messages below, which raise an event directly.
                case EstiCmMessage.estiMSG_FAVORITE_ADDED:
                    this.AddFavorite(EventParam);
                    break;

                case EstiCmMessage.estiMSG_FAVORITE_EDITED:
                    this.EditFavorite(EventParam);
                    break;

                case EstiCmMessage.estiMSG_FAVORITE_REMOVED:
                    this.RemoveFavorite(EventParam);
                    break;

                // A changed list and a newly set list are treated alike: both only tell
                // subscribers to reload, and no Favorite is passed.
                case EstiCmMessage.estiMSG_FAVORITE_LIST_CHANGED:
                {
                    Action updateFavoritesList = this.m_updateFavoritesList;
                    if (updateFavoritesList != null)
                    {
                        updateFavoritesList();
                        break;
                    }
                    break;
                }
                case EstiCmMessage.estiMSG_FAVORITE_LIST_SET:
                {
                    Action updateFavoritesList2 = this.m_updateFavoritesList;
                    if (updateFavoritesList2 != null)
                    {
                        updateFavoritesList2();
                        break;
                    }
                    break;
                }
                // Messages not about favorites fall through here and are ignored, so this method
                // can receive every engine message type.
                default:
                    break;
            }
            // 0 is returned on every path, so the caller never sees a failure code from this
            // method.
            return 0;
        }

        /// <summary>
        /// Same two-parameter contact response shape as ContactErrorSignalHandler.Delegate.
        /// </summary>
        private delegate void ErrorDelegate(IstiContactManager.Response response, stiHResult hResult);
    }
}
