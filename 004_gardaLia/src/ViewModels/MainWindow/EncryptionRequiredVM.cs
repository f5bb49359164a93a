/*
 * Offers three choices for a number that needs encryption: an encrypted call, a sign mail, or
 * cancel. Each command ends by raising CloseRequested so the owner of this view model can dismiss
 * it. The phone number is captured once by the constructor's lambdas.
 */
using Common;
using Common.ViewModels;
using gardaLia.Engine;
using System;
using System.Windows.Input;

namespace gardaLia.ViewModels.MainWindow
{
    public class EncryptionRequiredVM : ViewModelBase
    {
        public EncryptionRequiredVM(string phoneNumber)
        {
            CallWithEncryptionCommand = new RelayCommand(x =>
            {
                CallServicesModel.StartCall(phoneNumber, DialSource.EncryptionRequired, true, "");
                Close();
            });

            SendSignMailCommand = new RelayCommand(x =>
            {
                CallServicesModel.SendSignMail(phoneNumber, "", DialSource.EncryptionRequired);
                Close();
            });

            CancelCommand = new RelayCommand(x =>
            {
                Close();
            });
        }

        public event Action CloseRequested;

        public ICommand CallWithEncryptionCommand { get; private set; }

        public ICommand SendSignMailCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private void Close()
        {
            // Nothing happens if no handler is attached.
            CloseRequested?.Invoke();
        }
    }
}
