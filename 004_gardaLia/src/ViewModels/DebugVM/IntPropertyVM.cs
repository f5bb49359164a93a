/*
 * Exposes an integer engine property as a bindable Value with a reset command that is enabled only
 * while the property is editable and not already at its default value.
 */
namespace gardaLia.ViewModels.DebugVM
{
    public class IntPropertyVM : CorePropertyVM
    {
        private Engine.IntProperty property;
        public IntPropertyVM(Engine.IntProperty p, string category, bool isReadOnly) : base(p, category, isReadOnly)
        {
            property = p;
            ResetCommand = new Common.RelayCommand((x) => { Value = property.DefaultValue; },
                                          (x) => { return !IsReadOnly && !(Value == property.DefaultValue); });
        }

        public int Value
        {
            get { return property.Value; }
            set
            {
                // Equal assignments are skipped, so no change notification is raised for them.
                if (property.Value != value)
                {
                    property.Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

    }
}
