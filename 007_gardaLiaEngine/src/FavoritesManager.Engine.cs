/*
 * Each public method forwards to Lists, and each private handler takes the SimFavorite behind an
 * event parameter, dropping the message when none comes back. Each Favorite wraps its SimFavorite
 * in an 8-byte native block of two ints: the first is the value Host.Post returns for the favorite
 * and is read back through Handles.Get, and the second comes from Shared.NewRep. The block lives
 * until dls releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace gardaLia.Engine
{
    // The favorites list of the contact manager: requests to the engine, and its AppNotify
    // messages (the event parameter is the handle of the native favorite) turned into events.
    public partial class FavoritesManager
    {
        internal unsafe FavoritesManager(IstiContactManager* pContactManager)
        {
            m_pContactManager = pContactManager;
            // The handler is kept in a field so that ErrorCallback stays tied to the contact
            // manager's error signal for as long as this manager exists.
            m_errorCallback = new ContactErrorSignalHandler(ErrorCallback, pContactManager->ErrorSignalGet());
        }

        public bool AddFavorite(string phoneNumberPublicId, bool isContact)
        {
            return Lists.AddFavorite(phoneNumberPublicId, isContact);
        }

        public bool RemoveFavorite(Favorite favorite)
        {
            // A null favorite gives false without reaching Lists; otherwise removal goes by the
            // favorite's public ID.
            return favorite != null && Lists.RemoveFavorite(favorite.PhoneNumberPublicID);
        }

        public bool RemoveFavorite(string phoneNumberPublicId)
        {
            return Lists.RemoveFavorite(phoneNumberPublicId);
        }

        /// <summary>The favorites in their order.</summary>
        public List<Favorite> GetFavoriteList()
        {
            // Each call builds new Favorite wrappers, so every returned item owns its own native
            // block.
            return Lists.Favorites().Select(f => new Favorite(f)).ToList();
        }

        public int FavoriteCount()
        {
            return Lists.Favorites().Count;
        }

        /// <summary>Sends the order set with Favorite.PositionSet to the engine.</summary>
        public void FavoriteListSet()
        {
            Lists.FavoriteListSet();
        }

        private void AddFavorite(uint eventParam)
        {
            SimFavorite favorite = Host.Take<SimFavorite>(eventParam);
            if (favorite != null)
                raise_AddFavoriteEvent(new Favorite(favorite));
        }

        private void EditFavorite(uint eventParam)
        {
            SimFavorite favorite = Host.Take<SimFavorite>(eventParam);
            if (favorite != null)
                raise_EditFavoriteEvent(new Favorite(favorite));
        }

        private void RemoveFavorite(uint eventParam)
        {
            SimFavorite favorite = Host.Take<SimFavorite>(eventParam);
            // The remove event carries only the public ID, not a Favorite wrapper.
            if (favorite != null)
                raise_RemoveFavoriteEvent(favorite.PublicId);
        }

        private void ErrorCallback(IstiContactManager.Response response, stiHResult hResult)
        {
            // Only contact-add errors become favorite errors; every other response is ignored
            // here.
            if (response == IstiContactManager.Response.eCONTACT_ADD_ERROR)
                raise_FavoriteError();
        }
    }

    public unsafe partial class Favorite
    {
        internal Favorite(SimFavorite favorite)
        {
            // Slot 0 holds the value from Host.Post and slot 1 the value from Shared.NewRep;
            // Native and dls read the same two slots.
            m_pFavorite = (std.da*)Module1.@new(8);
            *(int*)m_pFavorite = (int)Host.Post(favorite);
            *((int*)m_pFavorite + 1) = Shared.NewRep();
            m_phoneNumberPublicID = favorite.PublicId;
        }

        /// <summary>
        /// When dls has run, the pointer is null, so Native gives null and IsContact gives false.
        /// </summary>
        private SimFavorite Native { get { return m_pFavorite == null ? null : Handles.Get<SimFavorite>(*(int*)m_pFavorite); } }

        /// <summary>Whether the number belongs to a contact (not to a directory entry).</summary>
        public bool IsContact() { return Native != null && Native.IsContact; }

        /// <summary>
        /// Null when the native favorite is gone.
        /// </summary>
        public int? PositionGet() { return Native?.Position; }

        /// <summary>
        /// Only records the position in Lists; FavoriteListSet must be called afterwards to send
        /// the new order.
        /// </summary>
        public void PositionSet(int position) { Lists.SetFavoritePosition(m_phoneNumberPublicID, position); }

        /// <summary>Releases the native favorite.</summary>
        private void dls()
        {
            if (m_pFavorite == null)
                return;
            Handles.Free(*(int*)m_pFavorite);
            Module1.bbx((uint)*((int*)m_pFavorite + 1));
            Module1.delete(m_pFavorite, 8);
            // Clearing the pointer makes a second call return early.
            m_pFavorite = null;
        }
    }
}
