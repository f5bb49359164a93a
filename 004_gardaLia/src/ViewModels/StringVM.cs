/*
 * Holds a caption, a value and a tooltip as bindable properties. Each setter stores the new value
 * and raises change notification under the property's name, so bound views refresh. There is no
 * equality check, so setting an unchanged value still notifies.
 */
using Common.ViewModels;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// A captioned text value; StringSingleLineVM and StringReadOnlyVM share it and differ only in
    /// the template the view picks.
    /// </summary>
    public class StringVM : ViewModelBase
    {
        /// <summary>
        /// Assigns the backing fields directly, so construction raises no change notifications.
        /// </summary>
        public StringVM(string Value, string Caption, string ToolTip)
        {
            _value = Value;
            _caption = Caption;
            _toolTip = ToolTip;
        }

        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        private string _toolTip;
        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }

        public override string ToString()
        {
            // A view that shows the object itself displays the value text, which may be null.
            return Value;
        }
    }
}
