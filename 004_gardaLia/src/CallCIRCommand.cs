/*
 * An ICommand that always starts a call to the customer-care dial string with the default CIR
 * contact; it ignores its parameter.
 */
using System;
using System.Windows.Input;
using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// Calls customer care (CIR) with the built-in customer-care contact; always enabled.
    /// </summary>
    public class CallCIRCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Hooked to WPF's CommandManager, so bound buttons requery on its schedule; since
        /// CanExecute always returns true, this never disables them.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            CallServicesModel.StartCall(CoreServicesModel.DialStringCIR, CoreServicesModel.DefaultCIRContact, DialSource.CirDial, "");
        }
    }
}
