/*
 * Holds a contact's photo and three commands that each pass a copy of the contact's model to the
 * shared contact photo manager. One loads a picked image file, one removes the photo after the
 * user confirms, and one restores it. None of the commands sets Photo itself.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Common.ViewModels;
using gardaLia.Managers;
using gardaLia.ViewModels.Phonebook;
using gardaLia.Views.Localization;
using Microsoft.Win32;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// A contact's photo on its details panel, with picking a new picture from a file, removing
    /// it, and going back to the photo the contact's own account shows.
    /// </summary>
    public class ChangeContactPhotoVM : ViewModelBase
    {
        public ChangeContactPhotoVM(PhotoVM Photo, PhonebookContactVM contact)
        {
            // The parameter has the same name as the property, so `this.` is needed. Without it
            // the parameter would be assigned to itself and Photo would stay null.
            this.Photo = Photo;
            Contact = contact;
            ChangePictureCommand = new Common.RelayCommand(ChangePicture);
            RemovePictureCommand = new Common.RelayCommand(RemovePicture);
            RestorePictureCommand = new Common.RelayCommand(RestorePicture);
        }

        public PhotoVM Photo { get; set; }

        public PhonebookContactVM Contact { get; private set; }

        public ICommand ChangePictureCommand { get; set; }

        public ICommand RemovePictureCommand { get; set; }

        public ICommand RestorePictureCommand { get; set; }

        private async void ChangePicture(object param)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = Localize.GetString(LocalizationNames.PhotoEditWindowContactVMFilePickerTitle),
                Filter = "Images|*.jpg;*.jpeg;*.png;*.bmp;*.gif"
            };
            // ShowDialog returns a nullable bool. Anything but true, such as a cancelled or closed
            // dialog, ends the command with nothing changed.
            if (dialog.ShowDialog(MainWindowPresenter.MainWindow) != true)
                return;
            BitmapImage image;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole file during EndInit. The file is then not held open
                // afterwards, and a corrupt or unreadable file fails here inside the try rather
                // than later when the image is drawn.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(dialog.FileName);
                image.EndInit();
                // Freezing makes the bitmap read-only, so it can be used from threads other than
                // the one that created it.
                image.Freeze();
            }
            catch (Exception)
            {
                // Any failure while loading shows a localized message and leaves the contact's
                // photo as it was.
                await MessageBoxEx.Show(Localize.GetString(LocalizationNames.PhotoEditWindowContactVMBadFile));
                return;
            }
            // The manager receives a copy of the contact's model, not the view model.
            ContactPhotoManager.Instance.SetContactPhoto(Contact.ModelCopy(), image);
        }

        private async void RemovePicture(object param)
        {
            // The photo is removed only when the user accepts the localized confirmation.
            if (await MessageBoxEx.ShowConfirmation(Localize.GetString(LocalizationNames.PhotoEditWindowContactVMRemovePhotoMessage),
                                                    Localize.GetString(LocalizationNames.PhotoEditWindowContactVMRemovePhotoTitle)))
            {
                ContactPhotoManager.Instance.RemoveContactPhoto(Contact.ModelCopy());
            }
        }

        private void RestorePicture(object param)
        {
            ContactPhotoManager.Instance.RestoreContactPhoto(Contact.ModelCopy());
        }
    }
}
