/*
 * Wraps a view model of type T, which must be both a ViewModelBase and an IConfirmCancel, and
 * exposes it with confirm and cancel commands for binding.
 */
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.ViewModels
{
    public partial class ConfirmCancelWindowVM<T> : Common.ViewModels.ViewModelBase where T : Common.ViewModels.ViewModelBase, gardaLia.ViewModels.Interfaces.IConfirmCancel
    {
        public T ConfirmCancelVM { get; private set; }

        public System.Windows.Input.ICommand ConfirmCommand { get; private set; }

        public System.Windows.Input.ICommand CancelCommand { get; private set; }
    }
}
