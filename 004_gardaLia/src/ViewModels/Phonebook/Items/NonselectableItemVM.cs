using Common.ViewModels;
using gardaLia.Engine;

namespace gardaLia.ViewModels.Phonebook.Items
{
    // This VM is bound to an item in a ListBox that should never show as selected.
    public abstract class NonselectableItemVM : ViewModelBase
    {
        public bool IsSelected
        {
            get { return false; }

            set
            {
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsVisible
        {
            get
            {
                return true;
            }
        }

        protected NonselectableItemVM()
        {
        }
    }
}
