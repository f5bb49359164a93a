/*
 * Holds one enum value for binding, with a caption, tooltip and format string, and lists every
 * member of that value's enum type as choices; each setter raises PropertyChanged under its
 * property name.
 */
using Common.ViewModels;
using System.Collections.Generic;

namespace gardaLia.ViewModels
{
    public class EnumVM : ViewModelBase
    {
        private System.Enum _value;
        /// <summary>
        /// Fields are set directly, so construction raises no change notifications.
        /// </summary>
        public EnumVM(System.Enum Value, string Caption, string ToolTip, string Format)
        {
            _value = Value;
            _caption = Caption;
            _toolTip = ToolTip;
            _format = Format;
        }

        public System.Enum Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Rebuilt from Value's runtime type on each enumeration, so a null Value throws once
        /// enumeration starts; for example, a DayOfWeek value yields its seven members.
        /// </summary>
        public IEnumerable<object> Values
        {
            get
            {
                foreach (object enumValue in System.Enum.GetValues(Value.GetType()))
                    yield return enumValue;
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
    }
}
