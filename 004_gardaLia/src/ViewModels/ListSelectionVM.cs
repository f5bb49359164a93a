/*
 * Bindable holder for a chosen value, its list of choices, a caption, a tooltip and a format
 * string. Every setter raises its change notice, even when it is assigned the value it already
 * holds.
 */
using Common.ViewModels;
using System.Collections.Generic;

namespace gardaLia.ViewModels
{
    /// <summary>
    /// A captioned choice of one value out of a fixed list, the list form of EnumVM.
    /// </summary>
    public class ListSelectionVM<T> : ViewModelBase
    {
        public ListSelectionVM(T Input, List<T> Values, string Caption, string ToolTip, string Format)
        {
            // A null list becomes an empty one, so bindings do not start with a null list.
            _values = Values ?? new List<T>();
            // Nothing checks that Input is one of Values.
            _value = Input;
            _caption = Caption;
            _toolTip = ToolTip;
            _format = Format;
        }

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                // There is no equality check, so assigning the same value still notifies.
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private List<T> _values;
        public List<T> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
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

        private string _format;
        public string Format
        {
            get { return _format; }
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }
    }
}
