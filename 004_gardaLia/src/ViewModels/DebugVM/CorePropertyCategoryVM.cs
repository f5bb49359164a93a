/*
 * Holds one category heading and the property view models listed under it; the editor fills both
 * through an object initializer when it groups properties by category.
 */
using Common.ViewModels;

namespace gardaLia.ViewModels.DebugVM
{
    public class CorePropertyCategoryVM : ViewModelBase
    {
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        private ViewModelCollection<CorePropertyVM> _properties;
        public ViewModelCollection<CorePropertyVM> Properties
        {
            get { return _properties; }
            set
            {
                // This is a reference comparison, so assigning a new collection with the same
                // contents still raises a change.
                if (_properties != value)
                {
                    _properties = value;
                    OnPropertyChanged("Properties");
                }
            }
        }
    }
}
