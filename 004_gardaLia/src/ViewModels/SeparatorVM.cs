/*
 * Empty view model with no state beyond ViewModelBase.
 */
using Common.ViewModels;

namespace gardaLia.ViewModels
{
    public class SeparatorVM : ViewModelBase
    {
        public SeparatorVM()
        {
        }
    }
}
