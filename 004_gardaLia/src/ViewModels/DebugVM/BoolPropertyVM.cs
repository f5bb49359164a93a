/*
 * Exposes a boolean engine property as a bindable Value with a reset-to-default command, on top of
 * the shared name, category, read-only and send handling of the base view model.
 */
namespace gardaLia.ViewModels.DebugVM
{
    public class BoolPropertyVM : CorePropertyVM
    {
        private Engine.BoolProperty property;
        public BoolPropertyVM(Engine.BoolProperty p, string category, bool isReadOnly) : base(p, category, isReadOnly)
        {
            property = p;
            // Reset is enabled only while the property is editable and not already at its default.
            ResetCommand = new Common.RelayCommand((x) => { Value = property.DefaultValue; },
                                          (x) => { return !IsReadOnly && !(Value == property.DefaultValue); });
        }

        public bool Value
        {
            get { return property.Value; }
            set
            {
                if (property.Value != value)
                {
                    property.Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

    }
}
