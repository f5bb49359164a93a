using Common.ViewModels;
using gardaLia.Engine;
using gardaLia.Managers;

namespace gardaLia.ViewModels
{
	/// <summary>
	/// Who is calling: the contact's name when the number is in the phone book, else the caller's
	/// own name or number; the number as details; and the contact photo, fetched on first use.
	/// </summary>
	public class CallerIDButtonVM : ViewModelBase
	{
		private PhotoVM _contactPhoto;

		public CallerIDButtonVM(Call call)
		{
			Call = call;
			Contact = CallListManager.Instance.ContactList.FindMatchingNumber(call.DialString);
			Details = TextUtilities.FormatDialString(call.DialString);

			if (Contact != null && !string.IsNullOrWhiteSpace(Contact.Name))
			{
				Name = Contact.Name;
			}
			else
			{
				Name = string.IsNullOrWhiteSpace(call.RemoteName) ? Details : call.RemoteName;
			}
		}

		public Call Call { get; private set; }

		public CallListItem Contact { get; private set; }

		public string Name { get; private set; }

		public string Details { get; private set; }

		/// <summary>
		/// The silhouette until the contact's own photo has been fetched.
		/// </summary>
		public PhotoVM ContactPhoto
		{
			get
			{
				if (_contactPhoto == null)
				{
					_contactPhoto = ContactPhotoManager.SilhouetteIcon;
					if (Contact != null)
					{
						LoadContactPhoto();
					}
				}

				return _contactPhoto;
			}
		}

		private async void LoadContactPhoto()
		{
			PhotoVM photo = await ContactPhotoManager.Instance.GetPhoto(Contact);
			if (photo != null)
			{
				_contactPhoto = photo;
				OnPropertyChanged(nameof(ContactPhoto));
			}
		}
	}
}
