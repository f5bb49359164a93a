/*
 * Exposes a string engine property as a bindable Value with reset to its default. String !=
 * compares contents, so reset stays disabled when the text already matches the default.
 */
namespace gardaLia.ViewModels.DebugVM
{
    public class StringPropertyVM : CorePropertyVM
    {
        private Engine.StringProperty property;
        public StringPropertyVM(Engine.StringProperty p, string category, bool isReadOnly) : base(p, category, isReadOnly)
        {
            property = p;
            ResetCommand = new Common.RelayCommand((x) => { Value = property.DefaultValue; },
                                          (x) => { return !IsReadOnly && Value != property.DefaultValue; });
        }

        public string Value
        {
            get { return property.Value; }
            set
            {
                // Unchanged text is not written back and raises no change.
                if (property.Value != value)
                {
                    property.Value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }
}
