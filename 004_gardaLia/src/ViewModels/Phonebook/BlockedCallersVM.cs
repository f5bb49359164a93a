/*
 * Shows the blocked-callers list, taken from CallListManager.Instance.BlockedCallers, as an
 * alphabetically sorted, filterable list. A group header is placed before the first entry of each
 * letter group. It also offers a confirmed bulk delete of the checked entries and exposes the
 * selected entry's dial string and name to the rest of the UI.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Managers;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.Phonebook
{
    public class BlockedCallersVM : PhoneBookListVM<CallListItemVM>
    {
        #region Consutructor
        public BlockedCallersVM()
            : base(CallListManager.Instance.BlockedCallers)
        {
            // LocalFilter is the per-item test that CallList applies after the base class's
            // CallListWhereClause.
            LocalFilter = new Items.CallListItemFilter();
            DeleteContactsCommand = new RelayCommand(DeleteContacts);
        }
        #endregion

        #region Properties

        public BlockedCallersManagerVM BlockedManager
        {
            get
            {
                return (CallListManager.Instance.BlockedCallers);
            }
        }

        public ICommand DeleteContactsCommand { get; set; }

        public string SearchHint
        {
            get
            {
                return Localize.GetString(LocalizationNames.PhoneBookSearchHintBlocked);
            }
        }

        /// <summary>
        /// Entries are sorted by SortName. A CallAlphabetGroupVM is yielded before the first
        /// visible entry of each group. Example: sort names Ann, Bill, Bob give an A header, Ann, a
        /// B header, Bill, Bob.
        /// </summary>
        public override IEnumerable<object> CallList
        {
            get
            {
                HashSet<string> Groups = new HashSet<string>();
                lock (BackingField)
                {

                    foreach (CallListItemVM item in this.BackingField.Where(CallListWhereClause).OrderBy<CallListItemVM, string>((CallListItemVM VM) => VM.SortName))
                    {
                        if (LocalFilter.CallListFilter(item))
                        {
                            // An entry with a blank AlphabetGroup gets no header but is still
                            // yielded.
                            if (!(Groups.Contains(item.AlphabetGroup) || string.IsNullOrWhiteSpace(item.AlphabetGroup)))
                            {
                                Groups.Add(item.AlphabetGroup);
                                yield return new CallAlphabetGroupVM(item.AlphabetGroup, item.AlphabetGroup);
                            }
                            yield return item;
                        }
                    }
                }
            }
        }

        #endregion Properties
        /// <summary>
        /// When the panel becomes selected and the remembered SelectedItem is no longer in the
        /// backing list, the selection is cleared.
        /// </summary>
        internal override void OnSelectedChanged()
        {
            base.OnSelectedChanged();
            if (IsSelected)
            {
                if (!BackingField.Contains(SelectedItem))
                {
                    this.ClearSelection();
                }
            }
        }

        /// <summary>
        /// The parameter must be the list's selected items as ObservableCollection&lt;object&gt;;
        /// any other type does nothing. One entry gets a message with its name, several get a
        /// message with the count. Nothing is deleted unless the user confirms.
        /// </summary>
        private async void DeleteContacts(object param)
        {
            // The list's SelectedItems, an ObservableCollection<object> as for the other delete-checked commands.
            var collection = param as System.Collections.ObjectModel.ObservableCollection<object>;
            if (collection != null)
            {
                List<CallListItemVM> DefaultList = new List<CallListItemVM>(collection.OfType<CallListItemVM>());
                if (DefaultList.Count > 0)
                {
                    string bodyText, checkBoxText;
                    if (DefaultList.Count() > 1)
                    {
                        bodyText = string.Format(Localize.GetString(LocalizationNames.ConfirmDeleteContactMultiMessageFormat), DefaultList.Count());
                    }
                    else
                    {
                        CallListItemVM item = DefaultList[0];
                        if (item == null)
                            return;

                        bodyText = string.Format(Localize.GetString(LocalizationNames.ConfirmDeleteContactSingleMessageFormat), item.DisplayName);
                    }

                    checkBoxText = Localize.GetString(LocalizationNames.ConfirmDeleteCheckBox);

                    if (await MessageBoxEx.ShowConfirmation(bodyText, checkBoxText))
                    {
                        foreach (CallListItemVM item in DefaultList)
                        {
                            // Only entries with a positive ItemId are sent to
                            // CoreServicesModel.DeleteCallListItem. Entries with ItemId 0 are
                            // skipped.
                            if (item.ItemId > 0)
                            {
                                CoreServicesModel.DeleteCallListItem(item.Model);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by the base class when search is used. This class only records telemetry.
        /// </summary>
        protected override void SearchUsed()
        {
            TelemetryManager.Instance.BlockedUsage("Blocked Search Used");
        }

        #region IUnformattedPhoneNumber
        /// <summary>
        /// Null when nothing is selected.
        /// </summary>
        public override string UnformattedPhoneNumber
        {
            get
            {
                if (SelectedItem != null)
                {
                    return SelectedItem.DialString;
                }
                return null;
            }
        }
        #endregion

        #region IItemDisplayName
        public override string ItemDisplayName
        {
            get
            {
                return this.SelectedItem?.DisplayName;
            }
        }
        #endregion
    }
}
