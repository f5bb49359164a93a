/*
 * Three WPF commands for help actions. The user guide and patent commands open fixed web pages
 * through the Windows launcher. The support command shows contact details in a call-capable
 * message box and starts a call if the user accepts. Every command can always execute. Each hooks
 * CanExecuteChanged to CommandManager.RequerySuggested.
 */
using System;
using System.Windows;
using System.Windows.Input;
using gardaLia.ViewModels;
using Windows.System;

namespace gardaLia
{
    public class UserGuidesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Forwarding to RequerySuggested lets WPF re-query CanExecute on its own schedule, with no
        /// event raised here.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Async void, so WPF gets control back before the launcher finishes.
        /// </summary>
        public async void Execute(object parameter)
        {
            await Launcher.LaunchUriAsync(new Uri("https://www.vrs-provider.example/user_guide"));
        }
    }

    public class PatentInformationCommand : ICommand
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
            await Launcher.LaunchUriAsync(new Uri("https://www.provider.example/patents"));
        }
    }

    public class CallTechSupportCommand : ICommand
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

        /// <summary>
        /// The message is built line by line; the blank AppendLine puts an empty line between the
        /// intro and the contact list.
        /// </summary>
        public async void Execute(object parameter)
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("For technical problems with placing or receiving videophone calls, contact the ");
            sb.AppendLine("Tordelor Technical Support team:");
            sb.AppendLine("");
            sb.AppendLine("VP: 1-555-010-0199");
            sb.AppendLine("Phone: 1-555-010-0111");
            sb.AppendLine("Web:   www.vrs-provider.example/support");
            sb.AppendLine("Email: support@provider.example");

            // ShowCall yields a bool that is awaited; true is treated as the user choosing to
            // place the call.
            var result = await MessageBoxEx.ShowCall(sb.ToString(), "Technical Support");
            // A false result only closes the dialog. A true one dials with the support-dialog
            // source and an empty final argument.
            if (result)
                CallServicesModel.StartCall("15550100199", gardaLia.Engine.DialSource.SupportDialog, "");
        }
    }
}
