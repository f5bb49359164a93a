/*
 * Edits an enum-typed engine property without knowing its enum type at compile time. The
 * constructor looks up the Value and DefaultValue members of the closed generic property type by
 * reflection, reads the default once, and lists every value of the enum as selectable items.
 */
using Common.ViewModels;
using System;
using System.Linq;
using System.Reflection;

namespace gardaLia.ViewModels.DebugVM
{
    public class EnumPropertyVM : CorePropertyVM
    {
        private Engine.CoreProperty property;
        public EnumPropertyVM(Engine.CoreProperty p, Type type, string category, bool isReadOnly) : base(p, category, isReadOnly)
        {
            property = p;
            ValueProperty = type.GetProperty("Value");
            // The default is read once here, so a later change to the engine's default is not seen
            // by reset.
            DefaultValue = type.GetProperty("DefaultValue").GetMethod.Invoke(property, null);
            ResetCommand = new Common.RelayCommand(SetToDefault, CanSetToDefault);
            // The first generic type argument is the enum, whose values fill the choice list.
            Items = new ViewModelCollection<object>(Enum.GetValues(type.GenericTypeArguments[0]).Cast<object>());
        }

        private ViewModelCollection<object> _items;
        public ViewModelCollection<object> Items
        {
            get { return _items; }
            set
            {
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        public object Value
        {
            get { return ValueProperty.GetMethod.Invoke(property, null); }
            set
            {
                if (ValueProperty.GetMethod.Invoke(property, null) != value)
                {
                    ValueProperty.SetMethod.Invoke(property, new object[] { value });
                    OnPropertyChanged("Value");
                }
            }
        }

        public PropertyInfo ValueProperty { get; private set; }
        public object DefaultValue { get; private set; }

        private void SetToDefault(object obj)
        {
            Value = DefaultValue;
        }
        private bool CanSetToDefault(object obj)
        {
            // Uses Equals so that boxed enum values compare by value.
            return !IsReadOnly && !Value.Equals(DefaultValue);
        }

    }
}
