/*
 * Lets the user replace or delete their own profile photo in a dialog window. Choosing a file
 * loads it into NewPhoto, which enables SaveCommand. Save uploads the picture and closes the
 * window, or on failure shows an error and then calls RestoreProfilePhoto. Remove asks for
 * confirmation before deleting the photo and closing.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common;
using Common.ViewModels;
using gardaLia.Managers;
using gardaLia.Views.Localization;

namespace gardaLia.ViewModels.PhotoEdit
{
	/// <summary>
	/// Changes the user's own profile photo: pick a picture file and upload it, or remove the
	/// photo from the server.
	/// </summary>
	public class PhotoEditWindowProfileVM : ViewModelBase
	{
		private readonly Window _window;
		private BitmapSource _newPhoto;

		public PhotoEditWindowProfileVM(Window window)
		{
			_window = window;
			Title = Localize.GetString(LocalizationNames.PhotoEditWindowProfileTitle);
			CurrentPhoto = ContactPhotoManager.Instance.GetPhoto(CoreServicesModel.UserAccountInfo);
			ChooseFileCommand = new BasicCommand(ChooseFile);
			RemoveCommand = new BasicCommand(Remove);
			// Save stays disabled until a picture has been loaded; the NewPhoto setter re-queries
			// this condition.
			SaveCommand = new BasicCommand(Save, () => NewPhoto != null);
			CancelCommand = new BasicCommand(() => _window.Close());
		}

		public string Title { get; private set; }
		public PhotoVM CurrentPhoto { get; private set; }

		public BitmapSource NewPhoto
		{
			get => _newPhoto;
			set { _newPhoto = value; OnPropertyChanged("NewPhoto"); ((BasicCommand)SaveCommand).RaiseCanExecuteChanged(); }
		}

		public ICommand ChooseFileCommand { get; private set; }
		public ICommand RemoveCommand { get; private set; }
		public ICommand SaveCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }

		private async void ChooseFile()
		{
			var dialog = new Microsoft.Win32.OpenFileDialog
			{
				Title = Localize.GetString(LocalizationNames.PhotoEditWindowProfileFilePickerTitle),
				Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif"
			};
			if (dialog.ShowDialog(_window) != true)
				return;
			try
			{
				var image = new BitmapImage();
				image.BeginInit();
				// OnLoad reads the whole file during EndInit, so the file is not held open
				// afterwards. Freeze makes the bitmap read-only and usable from any thread.
				image.CacheOption = BitmapCacheOption.OnLoad;
				image.UriSource = new Uri(dialog.FileName);
				image.EndInit();
				image.Freeze();
				NewPhoto = image;
			}
			catch (Exception)
			{
				// Any failure to read or decode the file leaves NewPhoto as it was and only shows
				// an error.
				await MessageBoxEx.ShowError(Localize.GetString(LocalizationNames.PhotoEditWindowProfileBadFile), Title);
			}
		}

		private async void Remove()
		{
			if (await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.PhotoEditWindowProfileRemoveMessage), Localize.GetString(LocalizationNames.PhotoEditWindowProfileRemoveTitle)))
			{
				TelemetryManager.Instance.SettingItemClicked("Remove Profile Photo");
				ContactPhotoManager.Instance.RemoveProfilePhoto();
				_window.Close();
			}
		}

		private async void Save()
		{
			if (ContactPhotoManager.Instance.UploadProfilePhoto(NewPhoto))
			{
				_window.Close();
				return;
			}
			await MessageBoxEx.ShowError(Localize.GetString(LocalizationNames.PhotoEditConfirmUploadProfileVMUploadFailed), Title);
			// The error box is awaited first, so RestoreProfilePhoto runs only after the user
			// dismisses it.
			ContactPhotoManager.Instance.RestoreProfilePhoto();
		}
	}
}
