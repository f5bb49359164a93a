/*
 * Presents the shared contact list as a bindable phonebook view with alphabet group headers,
 * counts and a delete command. CallList sorts and filters the backing collection under its lock
 * and inserts a header before the first item of each new letter group. Deletion passes through
 * CanDeleteContacts, a confirmation dialog and a progress window. Contacts are then removed one at
 * a time: each deletion is sent to the core, and the next starts only after the core's
 * ContactItemRemove event reports the current item's id. The Spanish-features subscription made in
 * the constructor is removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using gardaLia.Dialogs;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.Windows;
using Common;
using Common.ViewModels;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    public class ContactListVM : PhoneBookListVM<CallListItemVM>, IDialSource
    {
        #region Private Fields

        /// <summary>
        /// Backing field for AllowContactDeletion; it starts false, so CanDeleteContacts rejects
        /// every selection until the property is set.
        /// </summary>
        private bool _allowContactDeletion;

        #endregion

        #region Constructor

        public ContactListVM(bool doubleClickToCall = true) : base(CallListManager.Instance.ContactList)
        {
            DoubleClickToCall = doubleClickToCall;

            DeleteContactsCommand = new RelayCommand(DeleteContacts, CanDeleteContacts);
            // Subscribing to a longer-lived property source keeps this instance referenced until
            // Dispose unsubscribes.
            PropertyManager.SpanishFeatures.PropertyChanged += OnSpanishFeaturesChanged;
        }

        #endregion

        /// <summary>
        /// Reruns the collection-changed handler with null arguments, so the list is rebuilt
        /// whenever the Spanish features setting changes.
        /// </summary>
        private void OnSpanishFeaturesChanged(object sender, PropertyChangedEventArgs e)
        {
            BackingField_CollectionChanged(null, null);
        }

        #region Call List

        public override IEnumerable<object> CallList
        {
            get
            {
                HashSet<string> contains = new HashSet<string>();
                // The lock is held while the caller iterates and is released only when enumeration
                // ends or the enumerator is disposed.
                lock (BackingField)
                {
                    foreach (CallListItemVM VM in BackingField.Where(CallListWhereClause).OrderBy(VM => VM.SortName))
                    {
                        if (LocalFilter.CallListFilter(VM) == false)
                        {
                            continue;
                        }
                        // For example, sorted items Adam (A), Anna (A) and Bob (B) yield header A,
                        // Adam, Anna, header B, Bob. Items with a blank group get no header.
                        if (!contains.Contains(VM.AlphabetGroup) && !String.IsNullOrWhiteSpace(VM.AlphabetGroup))
                        {
                            contains.Add(VM.AlphabetGroup);
                            yield return new CallAlphabetGroupVM(VM.AlphabetGroup, VM.AlphabetGroup);
                        }
                        yield return VM;
                    }
                } 
            }
        }

        public override int ItemCount
        {
            // Counts only PhonebookContactVM entries that pass the current filters, leaving out
            // default contacts.
            get { return CallList.OfType<PhonebookContactVM>().Count(x => !x.IsDefaultContact); }
        }

        public override int TotalItemCount
        {
            get
            {
                lock (BackingField)
                {
                    // Unlike ItemCount, this ignores the filters and counts the whole backing
                    // collection under its lock.
                    return BackingField.OfType<PhonebookContactVM>().Count(x => !x.IsDefaultContact);
                }
                
            }
        }

        public string SearchHint
        {
            get { return Localize.GetString(LocalizationNames.LC_010_SEARCH_CONTACTS); }
        }

        public bool AllowContactDeletion
        {
            get { return _allowContactDeletion; }
            set
            {
                if (_allowContactDeletion != value)
                {
                    _allowContactDeletion = value;
                    OnPropertyChanged(nameof(AllowContactDeletion));
                }
            }
        }

        public bool DoubleClickToCall { get; private set; }

        #endregion

        #region DelCom

        public ContactListManagerVM ContactManager
        {
            get { return CallListManager.Instance.ContactList; }
        }

        public ICommand DeleteContactsCommand { get; set; }

        /// <summary>
        /// Enabled only when deletion is allowed, the parameter is an
        /// ObservableCollection&lt;object&gt;, and no selected item has a negative ItemId. An empty
        /// selection still returns true, but DeleteContacts then does nothing.
        /// </summary>
        private bool CanDeleteContacts(object param)
        {
            if (!AllowContactDeletion)
            {
                return false;
            }

            var CastedList = (param as ObservableCollection<object>);
            if (CastedList != null)
            {
                var DefaultList = new List<CallListItemVM>(CastedList.OfType<CallListItemVM>());
                foreach (CallListItemVM VM in DefaultList)
                {
                    if (VM.ItemId < 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        #endregion

        public override string UnformattedPhoneNumber
        {
            get
            {
                // Null when nothing is selected.
                return SelectedItem?.DialString;
            }
        }

        public override string ItemDisplayName
        {
            get
            {
                return SelectedItem?.DisplayName;
            }
        }

        /// <summary>
        /// A single item with a negative id shows a message before any confirmation and cancels the
        /// whole deletion.
        /// </summary>
        private async void DeleteContacts(object param)
        {
            var CastedList = (param as ObservableCollection<object>);
            if (CastedList != null)
            {
                List<CallListItemVM> DefaultList = new List<CallListItemVM>(CastedList.OfType<CallListItemVM>());
                foreach (CallListItemVM VM in DefaultList)
                {
                    if (VM.ItemId < 0)
                    {
                        string Title = Localize.GetString(LocalizationNames.LC_145_CANT_DELETE_DEFAULT_CONTACTS);
                        await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.LC_144_CANT_DELETE_DEFAULT_CONTACTS), Title);
                        return;
                    }
                }
                if (DefaultList.Count > 0)
                {
                    string Message;
                    // Two or more items get a message with the count, and a single item gets a
                    // message naming it.
                    if (DefaultList.Count > 1)
                    {
                        Message = string.Format(Localize.GetString(LocalizationNames.LC_143_NUMBER_OF_CONTACTS_DELETE_MSG), DefaultList.Count());
                    }
                    else
                    {
                        CallListItemVM RecentEntry = DefaultList[0];
                        if (RecentEntry == null)
                        {
                            return;
                        }
                        Message = string.Format(Localize.GetString(LocalizationNames.LC_140_SINGLE_CONTACT_DELETE_MSG), RecentEntry.DisplayName);
                    }
                    string Title = Localize.GetString(LocalizationNames.LC_141_CONFIRM);
                    bool Confirmed = await MessageBoxEx.ShowConfirmation(Message, Title);
                    if (Confirmed)
                    {
                        string ProgressText = Localize.GetString(LocalizationNames.LC_142_DELETING_LABLE);
                        ProgressWindowVM ViewModel = new ProgressWindowVM(ProgressText, DefaultList.Count());
                        ProgressWindow ShowProgress = new ProgressWindow(ViewModel);
                        WindowUtils.CenterOnMainWindow(ShowProgress);
                        ShowProgress.Show();

                        // The enumerator is shared by both delegates and marks the contact
                        // currently being deleted.
                        var iterator = DefaultList.GetEnumerator();
                        // Declared as null first so TaskAction can capture the variable before the
                        // handler lambda is assigned to it.
                        Action<string> RemoveEvent = null;

                        Action TaskAction = new Action(() =>
                        {
                            var Contact = iterator.Current;
                            // Only positive ids are sent to the core; an id of zero is skipped
                            // and counted here as removed, so the chain moves on.
                            if (Contact.ItemId > 0)
                            {
                                CoreServicesModel.DeleteCallListItem(Contact.Model);
                            }
                            else
                            {
                                RemoveEvent(Contact.ItemId.ToString());
                            }
                        });

                        // Example with ids 5, 7 and 9: id 5 is sent. The event for 5 raises
                        // progress to 1 and sends 7. After 9, progress is 3 and MoveNext fails, so
                        // the handler unsubscribes and the window closes. Events for any other id
                        // are ignored, so progress moves only when the core reports the current
                        // item.
                        RemoveEvent = (id) =>
                        {
                            long itemId;
                            if (long.TryParse(id, out itemId) && iterator.Current.ItemId == itemId)
                            {
                                ViewModel.CurrentProgress++;
                                if (iterator.MoveNext())
                                {
                                    Task.Factory.StartNew(TaskAction);
                                }
                                else
                                {
                                    CoreService.ContactItemRemove -= RemoveEvent;
                                    // Closing the window and disposing its view model are queued
                                    // through NavigationPresenter rather than done on the thread
                                    // that raised the event.
                                    NavigationPresenter.BeginInvoke(new Action(() =>
                                    {
                                        ShowProgress.Close(); ViewModel.Dispose();
                                    }));
                                }
                            }
                        };

                        // Subscribed before the first deletion starts, so the removal event for
                        // the first item cannot be missed.
                        CoreService.ContactItemRemove += RemoveEvent;

                        if (iterator.MoveNext())
                        {
                            // Only the first step is awaited. Later steps start from the event
                            // handler, so this method returns before the chain finishes.
                            await Task.Factory.StartNew(TaskAction);
                        }
                    }
                }
            }
        }


        #region IDialSource Members

        public DialSource DialSource
        {
            // Tags numbers dialed from this list with the CALL_LIST source.
            get { return DialSource.CALL_LIST; }
        }

        #endregion

        #region IDisposable Members

        public override void Dispose()
        {
            base.Dispose();
            PropertyManager.SpanishFeatures.PropertyChanged -= OnSpanishFeaturesChanged;
        }

        #endregion

        protected override void SearchUsed()
        {
            // Records a telemetry event each time the contact search is used.
            TelemetryManager.Instance.ContactsUsage("Contacts Search Used");
        }
    }
}
