/*
 * Wraps another panel as one tab of a phone-number selection view, such as the dial pad,
 * favourites, contacts, a directory or call history. The tab's header and caption text come from
 * ListType. The phone number, display name, dial source, their change events and selection state
 * are all passed through to Content. Content is cast to each interface on every access, so the
 * wrapped panel must implement IUnformattedPhoneNumber, IItemDisplayName and IDialSource.
 */
using System;
using gardaLia.ViewModels.Interfaces;
using gardaLia.ViewModels.MainWindow;
using gardaLia.Views.Localization;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Phonebook
{
    public class PhoneNumberSelectionItemVM : PanelVM, IUnformattedPhoneNumber, IDialSource, IOrder, IItemDisplayName
    {
        #region Properties
        /// <summary>
        /// An unset ListType is DialPad, the first member.
        /// </summary>
        public enum SelectionListType { DialPad, Favorites, MyPhone, Contacts, Ldap, CallHistory }
        private SelectionListType _listType;
        public SelectionListType ListType
        {
            get { return _listType; }
            set
            {
                if (_listType != value)
                {
                    // Both caption properties depend on ListType, so both are raised along with
                    // ListType.
                    _listType = value;
                    OnPropertyChanged("ListType");
                    OnPropertyChanged("CallCategoryHeader");
                    OnPropertyChanged("CallCategoryTab");
                }
            }
        }

        private PanelVM _content;
        public PanelVM Content
        {
            get { return _content; }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        public string CallCategoryHeader
        {
            get
            {
                switch (ListType)
                {
                    case SelectionListType.DialPad:
                        return Localize.GetString(LocalizationNames.PhonebookTabHeaderDial);

                    case SelectionListType.Favorites:
                        return Localize.GetString(LocalizationNames.PhonebookTabHeaderFavorite);

                    case SelectionListType.MyPhone:
                        return Localize.GetString(LocalizationNames.PhonebookTabHeaderMyPhone);

                    case SelectionListType.Contacts:
                        return Localize.GetString(LocalizationNames.PhonebookTabHeaderContact);

                    case SelectionListType.Ldap:
                        // Directory tabs have no fixed localized caption and show the wrapped
                        // directory list's display text instead.
                        return Content.DisplayText;

                    case SelectionListType.CallHistory:
                        return Localize.GetString(LocalizationNames.PhonebookTabHeaderHistory);
                }
                // Reached only for a value outside the declared members.
                return "";
            }
        }

        public string CallCategoryTab
        {
            get
            {
                switch (ListType)
                {
                    case SelectionListType.DialPad:
                        return Localize.GetString(LocalizationNames.PhonebookTabDial);

                    case SelectionListType.Favorites:
                        return Localize.GetString(LocalizationNames.PhonebookTabFavorite);

                    case SelectionListType.MyPhone:
                        return Localize.GetString(LocalizationNames.PhonebookTabMyPhone);

                    case SelectionListType.Contacts:
                        return Localize.GetString(LocalizationNames.PhonebookTabContact);

                    // As in CallCategoryHeader, a directory tab uses the wrapped panel's
                    // DisplayText.
                    case SelectionListType.Ldap:
                        return Content.DisplayText;

                    case SelectionListType.CallHistory:
                        return Localize.GetString(LocalizationNames.PhonebookTabHistory);
                }
                return "";
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The argument must be a PanelVM, or the cast throws InvalidCastException. The base panel
        /// gets null.
        /// </summary>
        public PhoneNumberSelectionItemVM(IUnformattedPhoneNumber iUnformattedPhoneNumber)
            :base(null)
        {
            this.Content = (PanelVM)iUnformattedPhoneNumber;
        }
        #endregion

        #region IUnformattedPhoneNumber
        /// <summary>
        /// Handlers are attached to the Content present when they subscribe, not to this wrapper.
        /// </summary>
        public event Action UnformattedPhoneNumberChanged
        {
            add { ((IUnformattedPhoneNumber)Content).UnformattedPhoneNumberChanged += value; }
            remove { ((IUnformattedPhoneNumber)Content).UnformattedPhoneNumberChanged -= value; }
        }
        public string UnformattedPhoneNumber
        {
            get { return ((IUnformattedPhoneNumber)Content).UnformattedPhoneNumber; }
        }
        #endregion

        #region IItemDisplayName
        public event Action ItemDisplayNameChanged
        {
            add { ((IItemDisplayName)Content).ItemDisplayNameChanged += value; }
            remove { ((IItemDisplayName)Content).ItemDisplayNameChanged -= value; }
        }
        public string ItemDisplayName
        {
            get { return ((IItemDisplayName)Content).ItemDisplayName; }
        }
        #endregion

        #region IDialSource
        public DialSource DialSource
        {
            get { return ((IDialSource)Content).DialSource; }
        }
        #endregion

        #region PanelVM
        /// <summary>
        /// The wrapper's selection state is copied to Content, then Content handles the change
        /// itself; the base implementation is not called.
        /// </summary>
        override internal void OnSelectedChanged()
        {
            Content.IsSelected = this.IsSelected;
            Content.OnSelectedChanged();
        }
        #endregion

        #region IOrder
        private int _order;
        /// <summary>
        /// Raises Order only when the value actually changes.
        /// </summary>
        public int Order
        {
            get { return _order; }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    OnPropertyChanged("Order");
                }
            }
        }
        #endregion
    }
}
