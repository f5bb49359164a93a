/*
 * Abstract base for selectable call-list rows: it keeps a selection flag that raises change
 * notification, and leaves each subclass to supply a Selected hook and a PublicId.
 */
using Common.ViewModels;
using gardaLia.ViewModels.Interfaces;

namespace gardaLia.ViewModels.Phonebook
{
    public abstract class BaseCallItem : ViewModelBase, ISelectable
    {       

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so assigning the same value
                // again notifies no one.
                if (_isSelected != value)
                {
                    _isSelected = value;

                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        internal abstract void Selected();

        internal abstract string PublicId { get; }
    }
}
