/*
 * Wires the window's confirm and cancel commands to the wrapped view model's methods and to its
 * can-execute checks.
 */
using Common;

namespace gardaLia.ViewModels
{
    public partial class ConfirmCancelWindowVM<T>
    {
        public ConfirmCancelWindowVM(T confirmCancelVM)
        {
            ConfirmCancelVM = confirmCancelVM;
            ConfirmCommand = new RelayCommand(confirmCancelVM.Confirm, confirmCancelVM.CanConfirm);
            CancelCommand = new RelayCommand(confirmCancelVM.Cancel, confirmCancelVM.CanCancel);
        }
    }
}
