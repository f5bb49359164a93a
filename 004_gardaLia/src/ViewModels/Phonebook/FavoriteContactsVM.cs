/*
 * Presents the favorites list ordered by each item's Order, with text search, visibility tied to
 * the favorites setting, and a core-connection flag for bindings. Setting RefreshCallList to true
 * renumbers positions from 1 in current order, pushes the list to the engine and remembers the
 * selected item's new position. BackingField_CollectionChanged then holds back the normal refresh
 * until an item with that position appears. It then reselects that item and clears the pending
 * position. Dispose removes the two subscriptions made in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;

using Common;
using gardaLia.Engine;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Settings;
using gardaLia.Managers;

namespace gardaLia.ViewModels.Phonebook
{
    public class FavoriteContactsVM : PhoneBookListVM<FavoriteVM>, IDialSource
    {
        /// <summary>
        /// Position of the item to reselect after a rearrange. Values below 1 mean nothing is
        /// pending, since positions are numbered from 1.
        /// </summary>
        private int ReselectedOrder = -1;
        public FavoriteContactsVM() : base (CallListManager.Instance.FavoriteContacts)
        {
            EnabledUserSettingsVM.Instance.FavoritesEnabledChanged += Instance_FavoritesEnabledChanged;
            this.IsVisible = EnabledUserSettingsVM.Instance.IsFavoritesEnabled;
            ConferenceManager.IsCoreConnectedChanged += OnIsCoreConnectedChanged;
        }

        public bool IsCoreConnected
        {
            get { return ConferenceManager.IsCoreConnected; }
        }

        private void OnIsCoreConnectedChanged(bool isConnected)
        {
            // Raises the change so bindings reread IsCoreConnected from ConferenceManager.
            OnPropertyChanged(nameof(IsCoreConnected));
        }

        private void Instance_FavoritesEnabledChanged(bool IsFavoriteEnabled)
        {
            this.IsVisible = IsFavoriteEnabled;
        }

        #region Call List

        public override IEnumerable<object> CallList
        {
            get
            {
               
                    lock (BackingField)
                    {
                        string filter = Filter.ToLower();
                        string numbersOnlyFilter = Validator.RemoveNonNumeric(filter);
                        // A blank filter returns every favorite. Otherwise the numeric-only form
                        // of the filter is matched against DialString first, then the lowercased
                        // filter against the lowercased name and dial string.
                        foreach (FavoriteVM VM in BackingField.OrderBy(VM => VM.Order))
                        {
                            if (string.IsNullOrWhiteSpace(filter))
                            {
                                yield return VM;
                                continue;
                            }

                            if (!string.IsNullOrWhiteSpace(numbersOnlyFilter) && VM.DialString.Contains(numbersOnlyFilter))
                            {
                                yield return VM;
                            }
                            else if (VM.DisplayName.ToLower().Contains(filter) || VM.DialString.ToLower().Contains(filter))
                            {
                                yield return VM;
                            }

                        }
                    }
            }
        }


        protected override void BackingField_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ReselectedOrder < 1)
            {
                base.BackingField_CollectionChanged(sender, e);
                return;
            }

            // If no item has the pending Order yet, the base refresh is skipped and
            // ReselectedOrder stays set, so a later change event tries again.
            lock (BackingField)
            {
                  SelectedItem = BackingField.FirstOrDefault(x => x.Order == ReselectedOrder);
            }

            if (SelectedItem != null)
            {
                ReselectedOrder = -1;
                base.BackingField_CollectionChanged(sender, e);
            }

        }

        #endregion

        /// <summary>
        /// The getter always returns false, so a binding can set true again each time; only true
        /// triggers the renumbering.
        /// </summary>
        public bool RefreshCallList
        {
            get { return false; }
            set
            {
                if (value)
                {
                    // Example: favorites with Order 2, 5 and 9, with the one at 5 selected, get
                    // positions 1, 2 and 3, and ReselectedOrder becomes 2.
                    int i = 1;
                    lock (BackingField)
                    {
                        foreach (FavoriteVM FVM in BackingField.OrderBy(VM => VM.Order))
                        {
                            FVM.Model.PositionSet(i);
                            if (FVM == SelectedItem)
                            {
                                ReselectedOrder = i;
                            }
                            i++;
                        }

                        // The engine is told about the list only after every position is set,
                        // while the lock is still held.
                        VideoPhoneEngine.Instance.Favorites.FavoriteListSet();
                    }
                    TelemetryManager.Instance.FavoritesUsage("Favorite rearranged");
                }
            }
        }

        public override string UnformattedPhoneNumber
        {
            get
            {
                return SelectedItem?.DialString;
            }
        }

        public DialSource DialSource
        {
            get { return DialSource.FAVORITES; }
        }

        public override string ItemDisplayName
        {
            get
            {
                return SelectedItem?.DisplayName;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Both handlers are removed so the settings and conference sources stop referencing
            // this instance.
            EnabledUserSettingsVM.Instance.FavoritesEnabledChanged -= Instance_FavoritesEnabledChanged;
            ConferenceManager.IsCoreConnectedChanged -= OnIsCoreConnectedChanged;
        }

        protected override void SearchUsed()
        {
            TelemetryManager.Instance.FavoritesUsage("Favorites Search Used");
        }
    }
}
