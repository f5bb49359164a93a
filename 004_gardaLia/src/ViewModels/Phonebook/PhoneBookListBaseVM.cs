/*
 * Declares the contract every phone book list panel meets: a filter string, the selected item's
 * unformatted number and display name, and events raised when those two change.
 */
using gardaLia.ViewModels.Interfaces;
using System;


namespace gardaLia.ViewModels.Phonebook
{
    public abstract class PhoneBookListBaseVM : MainWindow.PanelVM, IUnformattedPhoneNumber, IItemDisplayName
    {
        #region IUnformattedPhoneNumber

        public abstract event Action UnformattedPhoneNumberChanged;

        public abstract event Action ItemDisplayNameChanged;
        public abstract string UnformattedPhoneNumber { get; }

        #endregion

        public abstract string Filter { get; set; }

        public abstract string ItemDisplayName { get; }

        public PhoneBookListBaseVM() : base(null)
        {
        }
    }
}
