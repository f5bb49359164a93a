/*
 * Block-list row that records a telemetry event for each user action before carrying it out. Call
 * and delete then defer to the base behaviour, while edit and call history go straight to the main
 * window view model.
 */
using gardaLia.Managers;

namespace gardaLia.ViewModels.Phonebook
{
    public class BlockListItemVM : CallListItemVM
    {
        internal override void Selected()
        {
            TelemetryManager.Instance.BlockedUsage("Item viewed");
        }

        protected override void Call(object param)
        {
            TelemetryManager.Instance.BlockedUsage("Item called - context menu");

            base.Call(param);
        }

        protected override void Delete(object param)
        {
            TelemetryManager.Instance.BlockedUsage("Item deleted");

            base.Delete(param);
        }

        protected override void Edit(object param)
        {
            TelemetryManager.Instance.BlockedUsage("Item edited");

            // Unlike Call and Delete, the base Edit is not called; this row's contact model is
            // handed to the main window for editing.
            MainWindowPresenter.MainWindowVM.EditContact(this.model);
        }

        protected override void ViewCallHistory(object param)
        {
            TelemetryManager.Instance.BlockedUsage("Item call history viewed");

            MainWindowPresenter.MainWindowVM.ApplyCallHistoryFilter(this);
        }

    }
}
