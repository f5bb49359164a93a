/*
 * Opens the profile photo editor as a modal dialog. NavigationPresenter.photoEditor serves both as
 * the open window and as a guard: CanChangePicture turns the command off while it is set.
 * ChangePicture creates the window, gives it a PhotoEditWindowProfileVM, centres it on the passed
 * Window or on the main window, and blocks in ShowDialog.
 */
using Common.ViewModels;
using gardaLia.Dialogs.PhotoEditor;
using gardaLia.Managers;
using gardaLia.ViewModels.PhotoEdit;
using gardaLia.Views.ExtensionMethods;
using System.Windows;
using System.Windows.Input;

namespace gardaLia.ViewModels
{
    public class ChangeProfilePhotoVM :ViewModelBase
    {
        public ChangeProfilePhotoVM(PhotoVM Photo)
        {
            this.Photo = Photo;
            ChangePictureCommand = new Common.RelayCommand(ChangePicture, CanChangePicture);
        }

        #region Commands

        private bool CanChangePicture(object obj)
        {
            return (NavigationPresenter.photoEditor == null);
        }


        public ICommand ChangePictureCommand { get; set; }

        private void ChangePicture(object param)
        {
            TelemetryManager.Instance.SettingItemClicked("Profile Photo",param?.ToString());
            NavigationPresenter.photoEditor = new PhotoEditWindow();

            NavigationPresenter.photoEditor.DataContext = new PhotoEditWindowProfileVM(NavigationPresenter.photoEditor);


            Window owner = param as Window;

            if (owner == null)
            {
                owner = MainWindowPresenter.MainWindow;
            }

            NavigationPresenter.photoEditor.SetOwner(owner);
            NavigationPresenter.photoEditor.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            NavigationPresenter.photoEditor.ShowDialog();
            // Runs only after ShowDialog returns, when the editor has closed. Clearing the field
            // lets CanChangePicture allow another edit.
            NavigationPresenter.photoEditor = null;
        }
        #endregion

        public PhotoVM Photo { get; set; }
    }
}
