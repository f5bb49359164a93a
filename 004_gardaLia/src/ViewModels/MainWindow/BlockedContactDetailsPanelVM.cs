using gardaLia.Engine;
using gardaLia.ViewModels.Phonebook;

namespace gardaLia.ViewModels.MainWindow
{
	/// <summary>
	/// Blocked contact details panel viewmodel
	/// </summary>
    public class BlockedContactDetailsPanelVM : ContactDetailsVM
	{
		/// <summary>
		/// Creates a new instance of a blocked contact details panel vm
		/// </summary>
		/// <param name="callListItem">Blocked contact list item selected</param>
		public BlockedContactDetailsPanelVM(CallListItemVM callListItem) :base(callListItem)
		{ }

		/// <summary>
		/// DialSource for making call
		/// </summary>
		protected override DialSource DialSource
		{
			// Read while the base ContactDetailsVM constructor builds the phone number rows, so
			// calls placed from this panel are reported as BlockListClick rather than CallList.
			get
			{
				return DialSource.BlockListClick;
			}
		}
	}
}
