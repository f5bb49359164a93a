/*
 * Keeps a list of favorite view models in step with the engine's favorites store and the user's
 * settings. The constructor wires the engine's add, edit and remove events to handlers that change
 * BackingCallList one item at a time, and wires list updates and settings changes to Refresh,
 * which rebuilds the whole list. Every change to BackingCallList here is made while holding a lock
 * on that collection.
 */
namespace gardaLia.ViewModels.Phonebook
{
    #region Using Directives

    using Engine;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    public class FavoriteContactsManagerVM : EnumerableCallList<FavoriteVM>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FavoriteContactsManagerVM"/> class.
        /// </summary>
        public FavoriteContactsManagerVM()
        {
            VideoPhoneEngine.Instance.Favorites.AddFavoriteEvent += Favorites_AddFavoriteEvent;
            VideoPhoneEngine.Instance.Favorites.EditFavoriteEvent += Favorites_EditFavoriteEvent;
            VideoPhoneEngine.Instance.Favorites.RemoveFavoriteEvent += Favorites_RemoveFavoriteEvent;
            // A full list update from the engine skips the per-item handlers and rebuilds
            // everything through Refresh.
            VideoPhoneEngine.Instance.Favorites.UpdateFavoritesListEvent += Refresh;

            ViewModels.Settings.EnabledUserSettingsVM.Instance.FavoritesEnabledChanged += Instance_FavoritesEnabledChanged;
            ViewModels.Settings.EnabledUserSettingsVM.Instance.LdapEnabledChanged += Instance_LdapEnabledChanged;
        }

        void Instance_FavoritesEnabledChanged(bool isFavoritesEnabled)
        {
            // The flag passed in is ignored; Refresh reads the current setting itself.
            Refresh();
        }

        void Instance_LdapEnabledChanged(bool isLdapEnabled)
        {
            // Once LDAP contacts are initialized, only turning LDAP off has an effect here.
            // Turning it on does nothing in that case.
            if (Managers.CallListManager.Instance.LdapContacts.IsInitialized)
            {
                // LDAP - when LDAP is turned off, everything needs to go 
                // if this exists in the core list, remove it
                if (!ViewModels.Settings.EnabledUserSettingsVM.Instance.IsLdapEnabled)
                {
                    // Favorites for which IsContact() is false are removed from the engine's
                    // store. Contact favorites are kept.
                    foreach (Favorite favorite in VideoPhoneEngine.Instance.Favorites.GetFavoriteList().Where(f => f.IsContact() == false))
                    {
                        VideoPhoneEngine.Instance.Favorites.RemoveFavorite(favorite);
                    }
                }
            }

            // LDAP - when this turns on, we need to show all favorites
            else if (ViewModels.Settings.EnabledUserSettingsVM.Instance.IsLdapEnabled)
            {
                // Reached only while LDAP contacts are not yet initialized, so the list is rebuilt
                // from the engine.
                Refresh();
            }
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            List<Favorite> favoritesList;

            // With favorites disabled, an empty list is passed on, so ResetList clears the view.
            if (ViewModels.Settings.EnabledUserSettingsVM.Instance.IsFavoritesEnabled)
                favoritesList = VideoPhoneEngine.Instance.Favorites.GetFavoriteList();
            else
                favoritesList = new List<Favorite>();

            ResetList(favoritesList);
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Removes a favorite
        /// </summary>
        /// <param name="publicID"></param>
        private void Favorites_RemoveFavoriteEvent(string publicID)
        {
            lock (BackingCallList)
            {
                // Matches on the model's public ID and takes only the first match, so any
                // duplicate entries stay in the list.
                FavoriteVM favorite = BackingCallList.FirstOrDefault(x => x.Model.PhoneNumberPublicID.Equals(publicID));
                if (favorite != null)
                {
                    BackingCallList.Remove(favorite);
                    // The view model is disposed after it leaves the collection, because it is no
                    // longer reachable from the list.
                    favorite.Dispose();
                }
            }
        }

        /// <summary>
        /// Edits favorite.
        /// </summary>
        /// <param name="favorite">The favorite.</param>
        private void Favorites_EditFavoriteEvent(Favorite favorite)
        {
            lock (BackingCallList)
            {
                // Items are matched by model equality and updated in place, which keeps their
                // position in the list.
                FavoriteVM fav = BackingCallList.FirstOrDefault(x => x.Model.Equals(favorite));

                if (fav != null)
                {
                    fav.Update(favorite);
                }
            }
        }

        /// <summary>
        /// Adds the favorite.
        /// </summary>
        /// <param name="favorite">The favorite.</param>
        private void Favorites_AddFavoriteEvent(Favorite favorite)
        {
            lock (BackingCallList)
            {
                FavoriteVM newFavorite = new FavoriteVM(favorite);
                // Appended at the end without regard to PositionGet, so order may differ from a
                // full rebuild. A repeated add event appends a second view model.
                this.BackingCallList.Add(newFavorite);
            }
        }

        private void ResetList(List<Favorite> FavoritesList)
        {
            // The query is deferred, so the FavoriteVMs are created only when AddRange enumerates
            // it, inside the lock. Positions 3, 1, 2 are added in the order 1, 2, 3.
            IEnumerable<FavoriteVM> favorites =
                from f in FavoritesList orderby f.PositionGet() select new FavoriteVM(f);

            lock (BackingCallList)
            {
                // Clear runs before AddRange, so the list is replaced rather than merged.
                this.Clear();
                BackingCallList.AddRange(favorites);
            }
        }

        #endregion Private Methods

        #region Internal Methods

        internal void Update(string publicID)
        {
            lock (BackingCallList)
            {
                foreach (FavoriteVM favorite in BackingCallList)
                {
                    // Entries with a null model are skipped. Every match is refreshed from its own
                    // model, not just the first.
                    if (favorite.Model != null && favorite.Model.PhoneNumberPublicID == publicID)
                    {
                        favorite.Update(favorite.Model);
                    }
                }
            }
        }

        #endregion Internal Methods
    }
}
