/*
 * Exposes NavigationPresenter.ShowSettings as an always-executable command that raises
 * CanExecuteChanged whenever CoreService reports all user settings received. Dispose removes that
 * handler.
 */
using System;
using Common;
using gardaLia.Engine;

namespace gardaLia
{
    public class SettingsCommand : BasicCommand, IDisposable
    {
        public SettingsCommand() : base(NavigationPresenter.ShowSettings, CanSettingsExecute)
        {
            CoreService.ReceivedAllUserSettings += RaiseCanExecuteChanged;
        }

        private static bool CanSettingsExecute()
        {
            return true;
        }

        public void Dispose()
        {
            CoreService.ReceivedAllUserSettings -= RaiseCanExecuteChanged;
        }
    }
}
