/*
 * Base view model for one engine property in the debug editor. It stores the name, category and
 * read-only flag, offers a send command, and re-raises a Value change whenever the wrapped engine
 * property reports any change. Subclasses add a typed Value and set ResetCommand, and the static
 * factory picks the subclass from the property's runtime type. Dispose must be called to detach
 * from the engine property.
 */
using System;
using System.ComponentModel;

namespace gardaLia.ViewModels.DebugVM
{
    public abstract class CorePropertyVM : Common.ViewModels.ViewModelBase
    {
        public CorePropertyVM(Engine.CoreProperty p, string category, bool isReadOnly) : base()
        {
            property = p;
            Name = p.Name;
            Category = category;
            IsReadOnly = isReadOnly;

            // Send is enabled only for editable properties whose type is Call or Local.
            SendCommand = new Common.RelayCommand((x) => { property.Send(); },
                                         (x) => { return !IsReadOnly && (property.Type == Engine.PropertyType.Call || property.Type == Engine.PropertyType.Local); });

            // Through this handler, the engine property keeps a reference to this view model until
            // Dispose removes it.
            property.PropertyChanged += CorePropertyChanged;
        }

        public System.Windows.Input.ICommand SendCommand { get; private set; }
        /// <summary>
        /// Left null here; each subclass assigns it in its constructor.
        /// </summary>
        public System.Windows.Input.ICommand ResetCommand { get; protected set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string _category;
        public string Category
        {
            get { return _category; }
            set
            {
                if (_category != value)
                {
                    _category = value;
                    OnPropertyChanged("Category");
                }
            }
        }

        private bool _isReadOnly;
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        private Engine.CoreProperty property;

        public override void Dispose()
        {
            property.PropertyChanged -= CorePropertyChanged;
        }

        internal static CorePropertyVM GetVM(Engine.CoreProperty p, string category, bool isReadOnly)
        {
            // Checks run in order and the first match wins, so a type that derives from a later
            // one must be tested first. Enum properties are recognised by their open generic
            // definition, and the subclass is passed the closed type so it can reach members by
            // reflection.
            Type type = p.GetType();
            if (p is Engine.IntProperty)
            {
                return new IntPropertyVM((Engine.IntProperty)p, category, isReadOnly);
            }
            else if (p is Engine.BoolProperty)
            {
                return new BoolPropertyVM((Engine.BoolProperty)p, category, isReadOnly);
            }
            else if (p is Engine.EncryptedStringProperty)
            {
                return new EncryptedStringPropertyVM((Engine.EncryptedStringProperty)p, category, isReadOnly);
            }
            else if (p is Engine.StringProperty)
            {
                return new StringPropertyVM((Engine.StringProperty)p, category, isReadOnly);
            }
            else if (p is Engine.DateTimeProperty)
            {
                return new DateTimePropertyVM((Engine.DateTimeProperty)p, category, isReadOnly);
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Engine.EnumProperty<>))
            {
                return new EnumPropertyVM(p, type, category, isReadOnly);
            }

            // Any other runtime type ends here, which aborts the editor's construction.
            throw new NotSupportedException();
        }
        private void CorePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event's property name is ignored, so every change on the engine side refreshes
            // the bound Value.
            OnPropertyChanged("Value");
        }
    }
}
