/*
 * A selectable call-history filter entry. Setting IsSelected to true runs SetFilterCommand, which
 * writes this entry's FilterType onto the CallHistoryListVM passed in, and that list then shows
 * the matching calls. The entry also clears or deletes history after a confirmation dialog, and it
 * forwards the unformatted-phone-number value and its change event to that same list. DefaultList
 * has to be set before any command or forwarded member is used, because they all dereference it.
 */
using gardaLia.Controls.Helpers;
using gardaLia.Engine;
using gardaLia.Managers;
using gardaLia.Views;
using gardaLia.Views.Enumerations;
using gardaLia.Views.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace gardaLia.ViewModels.Phonebook
{
    public class CallHistoryFilterVM : Common.ViewModels.ViewModelBase, ViewModels.Interfaces.IUnformattedPhoneNumber
    {

        private CallHistoryListVM _defaultList;
        private IconTypes _icon;
        private bool isSelected;
        private bool _allowHistoryDeletion;

        /// <summary>
        /// FilteredList becomes DefaultList, and each command is wired to a private handler here.
        /// Clear and delete are also given can-execute checks.
        /// </summary>
        public CallHistoryFilterVM(string DisplayText, IconTypes iconType, CallListType? filterType, CallHistoryListVM FilteredList, string ToolTipText)
        {
            Icon = iconType;
            this.DisplayText = DisplayText;
            this.FilterType = filterType;
            this.ToolTipText = ToolTipText;
            DefaultList = FilteredList;
            SetFilterCommand = new Common.RelayCommand(SetFilter);
            DeleteHistoryItemsCommand = new Common.RelayCommand(DeleteHistoryItems, CanDeleteHistoryItems);
            ClearHistoryCommand = new Common.RelayCommand(ClearHistory, CanClearHistory);
        }

        #region ICommands

        public ICommand DeleteHistoryItemsCommand { get; private set; }

        #endregion ICommands

        #region Properties

        public IconTypes Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    OnPropertyChanged("Icon");
                }
            }
        }

        public string ToolTipText { get; set; }
        public string DisplayText { get; set; }
        public CallListType? FilterType { get; set; }

        /// <summary>
        /// Change notification fires on every assignment, even when the value is the same. Each
        /// assignment of true applies the filter again.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set 
            { 
                isSelected = value;
                OnPropertyChanged("IsSelected");

                // The null check is needed because SetFilterCommand has a public setter and may
                // have been replaced.
                if (value && SetFilterCommand != null)
                    SetFilterCommand.Execute(null); 
            }
        }

        /// <summary>
        /// Always true, so every filter entry is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return true; }
        }

        public ICommand SetFilterCommand { get; set; }

        /// <summary>
        /// When this filter is selected, this property will be set to tell
        /// the manager what list to display.
        /// </summary>
        public CallHistoryListVM DefaultList
        {
            get { return _defaultList; }
            set
            {
                if (_defaultList != value)
                {
                    _defaultList = value;
                    OnPropertyChanged("DefaultList");
                }
            }
        }

        /// <summary>
        /// This only sets the list's FilterByType, and the list applies the filtering itself. A
        /// null FilterType is passed through unchanged.
        /// </summary>
        private void SetFilter(object param)
        {
            DefaultList.FilterByType = FilterType;
        }

        #endregion Properties

        #region ICommands

        public ICommand ClearHistoryCommand { get; set; }

        #endregion ICommands

        #region Methods

        private bool CanClearHistory(object param)
        {
            // The check enumerates the list's current CallList, so the Clear button is disabled
            // whenever the active filter shows no entries.
            return DefaultList.CallList.Count() > 0;
        }

        private async void ClearHistory(object param)
        {
            var buttonText = Localize.GetString(LocalizationNames.ConfirmClearHistory);
            if (await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.AreYouSureYouClearCallHistoryItems), buttonText))
            {
                TelemetryManager.Instance.CallHistoryUsage("Clear Call History");
                // Snapshot of the shown rows that are CallListItemVM. Any other row types in
                // CallList are skipped.
                var items = new List<CallListItemVM>(DefaultList.CallList.OfType<CallListItemVM>());

                // When the shown rows are the whole history, one clear call is made; otherwise
                // only the shown items are deleted. For example, with TotalCount 50 and a filter
                // showing 12 calls, just those 12 are deleted.
                if (DefaultList.TotalCount == items.Count)
                    CoreService.ClearCallHistory();
                else
                    CoreService.DeleteCallListItems(items.Select(x => x.Model).ToList());
            }
        }



        private async void DeleteHistoryItems(object param)
        {
            // Only an ObservableCollection<object> of selected rows is acted on. Any other
            // parameter type does nothing.
            var SelectedItems = param as ObservableCollection<object>;
            if (SelectedItems != null)
            {
                var DefaultList = new List<CallListItemVM>(SelectedItems.OfType<CallListItemVM>());
                if (DefaultList.Count > 0)
                {
                    string message;
                    // Deleting more than one item shows a message with the item count. Deleting
                    // one item shows that item's display name instead.
                    if (DefaultList.Count > 1)
                    {
                        message = string.Format(Localize.GetString(LocalizationNames.AreYouSureYouWantDeleteXNumItems), DefaultList.Count());
                    }
                    else
                    {
                        var item = DefaultList[0];
                        if (item == null)
                            return;
                        message = string.Format(Localize.GetString(LocalizationNames.AreYouSureYouWantDeleteContact), item.DisplayName);
                    }
                    var buttonText = Localize.GetString(LocalizationNames.DeleteCallHistoryItems);
                    if (await MessageBoxEx.ShowConfirmation(message, buttonText))
                    {
                        foreach (var item in DefaultList)
                        {
                            // Items whose ItemId is zero or negative are skipped. The loop stops
                            // at the first failed delete, so the remaining items stay.
                            if (item.ItemId > 0)
                            {
                                if (!CoreServicesModel.DeleteCallListItem(item.Model))
                                    break;
                            }
                        }
                    }
                }
            }
        }

        public bool AllowHistoryDeletion
        {
            get { return _allowHistoryDeletion; }
            set
            {
                if (_allowHistoryDeletion != value)
                {
                    _allowHistoryDeletion = value;
                    OnPropertyChanged("AllowHistoryDeletion");
                }
            }
        }

        private bool CanDeleteHistoryItems(object param)
        {
            // Deletion is allowed or refused only by the AllowHistoryDeletion flag.
            return AllowHistoryDeletion;
        }


        public string UnformattedPhoneNumber
        { 
            // Read from DefaultList on every access.
            get { return DefaultList.UnformattedPhoneNumber; }
        }

        public event Action UnformattedPhoneNumberChanged
        {
            // Handlers attach to whichever list is DefaultList at the moment of subscribing. If
            // DefaultList is replaced later, those handlers stay on the old list.
            add { DefaultList.UnformattedPhoneNumberChanged += value; }
            remove { DefaultList.UnformattedPhoneNumberChanged -= value; }
        }
        #endregion Methods

        /// <summary>
        /// Returns DisplayText, which is what text displays use for this entry.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
