/*
 * Drives the window for sending a sign mail straight to a typed phone number. The send command is
 * re-evaluated whenever the entered number changes, and sending closes the window.
 */
using Common;
using gardaLia.Engine;

namespace gardaLia.ViewModels.SignMail
{
    class NewDirectSignMailWindowVM : PhoneNumberSelectionWindowVM
    {
        public Common.BasicCommand SendMessageCmd { get; private set; }

        public NewDirectSignMailWindowVM() : base()
        {
            SendMessageCmd = new BasicCommand(BeginDirectSignMail, CanSendDirectSignMail);
            // Without this subscription, the send button would keep the enabled state from its
            // first evaluation.
            PhoneNumberSelection.UnformattedPhoneNumberChanged += SendMessageCmd.RaiseCanExecuteChanged;
            PhoneNumberSelection.ShowMyPhoneList = false;
        }

        private void BeginDirectSignMail()
        {
            CallServicesModel.SendSignMail(PhoneNumberSelection.UnformattedPhoneNumber,
                                            "",
                                            PhoneNumberSelection.DialSource);
            RequestClose();
        }
        private bool CanSendDirectSignMail()
        {
            // The exact string 911 is refused outright.
            if (PhoneNumberSelection.UnformattedPhoneNumber == "911" || PhoneNumberSelection.UnformattedPhoneNumber == "911") return false;
            // Any other number passes if the conference manager accepts it or it matches one of
            // the user's own endpoints.
            return (ConferenceManager.IsPhoneNumberValid(PhoneNumberSelection.UnformattedPhoneNumber)
                || CoreServicesModel.IsMyPhoneEndpointDescription(PhoneNumberSelection.UnformattedPhoneNumber));
        }
    }
}
