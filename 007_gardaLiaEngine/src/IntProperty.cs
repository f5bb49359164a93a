/*
 * Wraps an integer setting in the core property store, reading with the fixed default as fallback
 * and writing only on change.
 */
using WillowPM;

namespace gardaLia.Engine
{
    public partial class IntProperty : CoreProperty
    {
        private readonly int _defaultValue;

        internal override void SendDefaultToCore()
        {
            bool value = false;
            // The flag tells whether the store already holds a value; the default is written and
            // sent only when it does not.
            getIntValue(_defaultValue, ref value);
            if (!value)
            {
                setIntValue(_defaultValue);
                Send();
            }
        }

        public IntProperty(string propertyName, PropertyType type, int defaultValue, PropertyManager.EStorageLocation location)
            : base(propertyName, type, location)
        {
            _defaultValue = defaultValue;
        }

        public IntProperty(string propertyName, PropertyType type, int defaultValue)
            : base(propertyName, type)
        {
            _defaultValue = defaultValue;
        }

        public int Value
        {
            get
            {
                bool exists = default(bool);
                return getIntValue(_defaultValue, ref exists);
            }
            set
            {
                bool exists2 = default(bool);
                // Reads the stored value directly rather than through Value; with default 5 and
                // nothing stored, setting 5 still writes because Exists is false.
                if (getIntValue(_defaultValue, ref exists2) != value || !Exists)
                {
                    setIntValue(value);
                    raiseLocalPropertyChanged();
                }
            }
        }

        public int DefaultValue => _defaultValue;

        public override bool Exists
        {
            get
            {
                bool result = default(bool);
                getIntValue(_defaultValue, ref result);
                return result;
            }
        }
    }
}
