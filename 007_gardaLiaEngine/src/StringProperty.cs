/*
 * Wraps a string setting in the core property store with the same read-with-default,
 * write-on-change pattern as the integer properties. The default is protected so that
 * EncryptedStringProperty can read it.
 */
using WillowPM;

namespace gardaLia.Engine
{
    public partial class StringProperty : CoreProperty
    {
        protected readonly string _defaultValue;

        internal override void SendDefaultToCore()
        {
            bool value = false;
            // Writes and sends the default only if the store reports no value yet.
            getStringValue(_defaultValue, ref value);
            if (!value)
            {
                setStringValue(_defaultValue);
                Send();
            }
        }

        public StringProperty(string propertyName, PropertyType type, string defaultValue, PropertyManager.EStorageLocation location)
            : base(propertyName, type, location)
        {
            _defaultValue = defaultValue;
        }

        public StringProperty(string propertyName, PropertyType type, string defaultValue)
            : base(propertyName, type)
        {
            _defaultValue = defaultValue;
        }

        public virtual string Value
        {
            get
            {
                bool exists = default(bool);
                return getStringValue(_defaultValue, ref exists);
            }
            set
            {
                // String != compares contents ordinally, so assigning equal text raises no change
                // event unless nothing is stored yet.
                if (Value != value || !Exists)
                {
                    setStringValue(value);
                    raiseLocalPropertyChanged();
                }
            }
        }

        public string DefaultValue => _defaultValue;

        public override bool Exists
        {
            get
            {
                bool exists = default(bool);
                getStringValue(_defaultValue, ref exists);
                return exists;
            }
        }
    }
}
