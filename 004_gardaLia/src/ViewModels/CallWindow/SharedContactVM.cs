/*
 * Wraps a contact the other party shared in a call: its fields are read-only, and the dial string
 * is shown formatted. Save copies the name and raw dial string into a new call list item and
 * passes it, with the number type, to the add-contact flow, then asks the window to close.
 */
using System;
using System.Windows.Input;
using Common;
using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.CallWindow
{
	/// <summary>
	/// A contact the other party shared during the call: shown with its number, and saved to the
	/// phone book on request.
	/// </summary>
	public class SharedContactVM : ViewModelBase
	{
		public SharedContactVM(SharedContact sharedContact)
		{
			SharedContact = sharedContact;
			SaveCommand = new RelayCommand(x => Save());
			CloseCommand = new RelayCommand(x => CloseRequested?.Invoke());
		}

		public event Action CloseRequested;

		public SharedContact SharedContact { get; private set; }

		public string Name
		{
			get { return SharedContact.Name; }
		}

		public string CompanyName
		{
			get { return SharedContact.CompanyName; }
		}

		public string FormattedDialString
		{
			get { return TextUtilities.FormatDialString(SharedContact.DialString); }
		}

		public PhoneNumberType NumberType
		{
			get { return SharedContact.NumberType; }
		}

		public ICommand SaveCommand { get; private set; }

		public ICommand CloseCommand { get; private set; }

		private void Save()
		{
			// The unformatted dial string is stored here, not FormattedDialString.
			CallListItem item = new CallListItem { Name = SharedContact.Name, DialString = SharedContact.DialString };
			NavigationPresenter.AddContact(item, SharedContact.NumberType);
			CloseRequested?.Invoke();
		}
	}
}
