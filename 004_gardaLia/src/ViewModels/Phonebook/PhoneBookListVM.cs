/*
 * Generic base for phone book lists over a shared EnumerableCallList. It keeps that list's items
 * as BackingField and lets subclasses build the visible CallList. It tracks the filter text, the
 * counts and the selected item. Filter changes go through SearchUsed, the OnFilterChanged hook and
 * LocalFilter before the change notifications, and non-blank text also selects the first match.
 * Selection changes raise the events declared by IUnformattedPhoneNumber and IItemDisplayName.
 */
using Common;
using Common.ViewModels;
using gardaLia.ViewModels.Phonebook.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using gardaLia.Views.Localization;


namespace gardaLia.ViewModels.Phonebook
{
    public abstract class PhoneBookListVM<T> : PhoneBookListBaseVM where T : BaseCallItem
    {
        protected ViewModelCollection<T> BackingField;
        /// <summary>
        /// Subclasses may replace this instance; Filter pushes text into whichever instance is
        /// current.
        /// </summary>
        protected CallListItemFilter LocalFilter = new CallListItemFilter();
        
        private EnumerableCallList<T> callList;
        private string filter = string.Empty;
        private bool _hideDefaultContacts;
        private bool isVisible = true;

        public abstract IEnumerable<Object> CallList { get; }
        private T selectedItem;

        public PhoneBookListVM( EnumerableCallList<T> callList ) : base()
        {
            this.callList = callList;            
            callList.ItemsUpdated += OnCallListItemsUpdated;

            // BackingField refers to the list's own collection, and TotalItemCount locks it while
            // counting.
            BackingField = callList.ListItems;
            BackingField.CollectionChanged += BackingField_CollectionChanged;

            ClearFilterCommand = new RelayCommand(ClearFilter);
        }

        protected abstract void SearchUsed();

        /// <summary>
        /// Drops hidden models and, while HideDefaultContacts is set, items with a negative ItemId;
        /// subclasses add their own conditions.
        /// </summary>
        protected virtual bool CallListWhereClause(CallListItemVM x)
        {
            return x.Model.IsHidden == false && (HideDefaultContacts == false || x.ItemId >= 0);
        }

        protected virtual void BackingField_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("CallList");
            OnPropertyChanged("ItemCount");
            OnPropertyChanged("ItemCountHeader");
            OnPropertyChanged("TotalItemCount");

            // Contains enumerates the whole CallList. If the selection was filtered out or
            // removed, it is cleared through the setter, which raises the change events.
            if( !CallList.Contains( SelectedItem ) )
            {
                SelectedItem = null; // clear out the SelectedItem since it is no longer there
            }
        }

        public virtual int ItemCount
        {
            get
            {
                // Counts only entries of type T in the filtered list, so rows of other types are
                // skipped.
                return CallList.OfType<T>().Count();
            }
        }

        public string ItemCountHeader
        {
            get
            {
                string localizedText;
                // Exactly one item picks the singular text; zero, or two or more, use the plural
                // one with the count formatted in.
                if (ItemCount == 1)
                {
                    localizedText = Localize.GetString(LocalizationNames.Call_List_Item_Count_Header_Single);
                }
                else
                {
                    localizedText = Localize.GetString(LocalizationNames.Call_List_Item_Count_Header);
                }
                return string.Format(localizedText, ItemCount);
            }
        }

        public virtual int TotalItemCount
        {
            get
            {
                // Counts every backing item regardless of filters, under the collection's lock.
                lock (BackingField)
                    return BackingField.OfType<T>().Count();
            }
        }

        public T SelectedItem
        {
            get { return selectedItem; }
            set
            {
                SetSelectedItem(value);
            }
        }

        public bool HideDefaultContacts
        {
            get
            {
                return _hideDefaultContacts;
            }
            set
            {
                if (_hideDefaultContacts != value)
                {
                    _hideDefaultContacts = value;
                    OnPropertyChanged("HideDefaultContacts");
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        public override string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                if (filter != value)
                {
                    this.filter = value;
                    // The order is telemetry hook, subclass hook, then LocalFilter, so the hook
                    // sees the new Filter but the old LocalFilter text.
                    SearchUsed();

                    //Allows custom behavior for filtering
                    OnFilterChanged(value);

                    LocalFilter.SetFilter(value);

                    OnPropertyChanged("Filter");
                    OnPropertyChanged("CallList");
                    OnPropertyChanged("ItemCount");
                    OnPropertyChanged("ItemCountHeader");

                    // Clearing to blank text keeps the current selection.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Lets the user just type and hit enter.
                        ClearSelection();
                        SelectFirstItem();
                    }

                }
            }
        }

        protected virtual void OnFilterChanged(string value)
        {
            // Can be overwritten
        }

        public ICommand ClearFilterCommand { get; set; }
        private void ClearFilter( object param )
        {
            this.Filter = string.Empty;
        }

        protected void SelectFirstItem()
        {            
            // Passes log false so that automatic selection does not call Selected on the item.
            SetSelectedItem(CallList.OfType<T>().FirstOrDefault(), false);            
        }

        private void SetSelectedItem(T value, bool log = true)
        {
            if (selectedItem != value)
            {
               // Selected is called only for a logged selection whose PublicId differs from the
               // previous one; swapping in an object with the same id is not logged.
               bool diffItem = selectedItem?.PublicId != value?.PublicId;
               
               selectedItem = value;
               
               UnformattedPhoneNumberChanged?.Invoke();
               
               if(selectedItem != null && log && diffItem)
                    selectedItem.Selected();

               ItemDisplayNameChanged?.Invoke();
               
               OnPropertyChanged("SelectedItem");
            }
        }
        
        protected void ClearSelection()
        {
            SelectedItem = null;

            // Clears IsSelected on every backing item, including ones the filter hides.
            foreach (var item in BackingField)
            {
                item.IsSelected = false;
            }
        }

        private void OnCallListItemsUpdated()
        {
            // Asks bindings to re-read SelectedItem when the list reports updated items.
            OnPropertyChanged("SelectedItem");            
        }

        public override event Action UnformattedPhoneNumberChanged;
        public override event Action ItemDisplayNameChanged;

        /// <summary>
        /// Detaches both handlers attached in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            callList.ItemsUpdated -= OnCallListItemsUpdated;
            BackingField.CollectionChanged -= BackingField_CollectionChanged;
        }
     
    }
}
