/*
 * Presents a date-time engine property as a bindable Value with a reset command; values compare by
 * value, so reset is enabled only while the stored time differs from the default.
 */
using System;

namespace gardaLia.ViewModels.DebugVM
{
    public class DateTimePropertyVM : CorePropertyVM
    {
        private Engine.DateTimeProperty property;

        public DateTimePropertyVM(Engine.DateTimeProperty p, string cateogry, bool isReadOnly) : base(p, cateogry, isReadOnly)
        {
            property = p;
            ResetCommand = new Common.RelayCommand((x) => { Value = property.DefaultValue; },
                                          (x) => { return !IsReadOnly && Value != property.DefaultValue; });
        }

        public DateTime Value
        {
            get { return property.Value; }
            set
            {
                // Skipping equal assignments avoids writing to the engine property and raising a
                // redundant change.
                if (property.Value != value)
                {
                    property.Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }
}
