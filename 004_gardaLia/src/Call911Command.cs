/*
 * An always-enabled command that shows a localized confirmation through MessageBoxEx.ShowCall.
 * Only when that returns true does it start a call to "911" with the default 911 contact and the
 * Emergency directory source cast to DialSource. Execute is async void, so whoever invokes the
 * command does not wait for the prompt. CanExecuteChanged simply forwards to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using gardaLia.Engine;
using gardaLia.Views.Localization;

namespace gardaLia
{
    public class Call911Command : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public async void Execute(object parameter)
        {
            string warning = Localize.GetString(LocalizationNames.Call911_AlertText);
            string title = Localize.GetString(LocalizationNames.Call911_AlertTitle);
            bool makeCall = await MessageBoxEx.ShowCall(warning, title);
            if (makeCall)
            {
                CallServicesModel.StartCall("911", CoreServicesModel.Default911Contact, (DialSource)DirectorySource.Emergency, "");
            }
        }
    }
}
