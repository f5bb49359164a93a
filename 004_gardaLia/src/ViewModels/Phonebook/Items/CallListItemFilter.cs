/*
 * Decides which call-list items a view shows. One of three SetFilter overloads picks the mode and
 * clears the target of the other modes, and CallListFilter then tests each item against
 * FilterByType and the active mode.
 */
using gardaLia.Engine;

namespace gardaLia.ViewModels.Phonebook.Items
{
	public class CallListItemFilter
	{
		public enum FilterMode
		{
			NameOrNumber = 0,
			ContactInstance = 1,
			CallListItem = 2,
		}

		/// <summary>
		/// When set, items whose CallType differs are rejected before the mode test; null lets
		/// every type through.
		/// </summary>
		public CallListType? FilterByType = null;
		private string filter;
		private FilterMode filterMode;
		private CallListItemVM callListItemFilter;
		private PhonebookContactVM contactFilter;

		public void SetFilter(string value)
		{
			filterMode = FilterMode.NameOrNumber;
			contactFilter = null;
			callListItemFilter = null;

			// Remove the characters which we know don't represent a valid dial string.
			string[] invalidDialChars = { "(", ")", "-" };
			// Example: "(801) 555-1234" becomes "801 5551234", because spaces are kept.
			filter = value;
			foreach (string invalidDialChar in invalidDialChars)
			{
				filter = filter.Replace(invalidDialChar, string.Empty);
			}
		}

		public void SetFilter(PhonebookContactVM contact)
		{
			filterMode = FilterMode.ContactInstance;
			contactFilter = contact;
			callListItemFilter = null;
		}

		public void SetFilter(CallListItemVM callListItem)
		{
			filterMode = FilterMode.CallListItem;
			contactFilter = null;
			callListItemFilter = callListItem;
		}

		// filter function for the call list view
		public bool CallListFilter(CallListItemVM CallItem)
		{
			// A null item passes instead of being filtered out.
			if (CallItem == null)
			{
				return true;
			}

			if (FilterByType != null && CallItem.CallType != FilterByType)
			{
				return false;
			}

			switch (filterMode)
			{
				case FilterMode.ContactInstance:
					// A null target in either object mode lets every item through.
					return (contactFilter == null) || CallItem.ContactRepresentative == contactFilter;
				case FilterMode.CallListItem:
					return (callListItemFilter == null || CallItem.DialString == callListItemFilter.DialString);
				case FilterMode.NameOrNumber:
				default:
					// A blank or whitespace filter matches every item; otherwise the item's own
					// Filter method decides.
					return string.IsNullOrWhiteSpace(filter) || CallItem.Filter(filter);
			}
		}
	}
}
