using gardaLia.Engine;

namespace gardaLia
{
    /// <summary>
    /// Codes typed on the dial pad that open the debug windows instead of placing a call; they work
    /// only in debug mode.
    /// </summary>
    public static class DialCodes
    {
        /// <summary>Returns true when the dial string was a code and has been handled.</summary>
        public static bool ProcessDialCode(string dialString)
        {
            if (!PropertyManager.IsDebugMode || string.IsNullOrEmpty(dialString))
                return false;
            var mainWindowVM = MainWindowPresenter.MainWindowVM;
            if (mainWindowVM == null)
                return false;

            System.Windows.Input.ICommand command;
            switch (dialString.Trim())
            {
                case "*#1#": command = mainWindowVM.ShowTestWindowCmd; break;
                case "*#2#": command = mainWindowVM.ShowQASettingsCmd; break;
                case "*#3#": command = mainWindowVM.ShowPropertyEditorCmd; break;
                case "*#4#": command = mainWindowVM.ShowDebugWindowCmd; break;
                default: return false;
            }
            if (command.CanExecute(null))
                command.Execute(null);
            return true;
        }
    }
}
