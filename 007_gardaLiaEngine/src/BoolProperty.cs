/*
 * Exposes a boolean setting that the core property store keeps as the integer 1 or 0. Value,
 * Exists and SendDefaultToCore all read through getIntValue with the default as fallback, and
 * Exists reports that call's flag. RunConversion moves a value kept as text, such as "True", over
 * to the integer form.
 */
using WillowPM;

namespace gardaLia.Engine
{
    public partial class BoolProperty : CoreProperty
    {
        private bool _defaultValue;

        internal override void SendDefaultToCore()
        {
            // Writes and sends the default only when the store reports no value, so an existing
            // stored value is left as it is.
            int defaultValue = (DefaultValue ? 1 : 0);
            bool value = default(bool);
            getIntValue(defaultValue, ref value);
            if (!value)
            {
                setIntValue(defaultValue);
                Send();
            }
        }

        public BoolProperty(string propertyName, PropertyType type, bool defaultValue, PropertyStorageLocation location)
            : base(propertyName, type, (PropertyManager.EStorageLocation)location)
        {
            _defaultValue = defaultValue;
        }

        public BoolProperty(string propertyName, PropertyType type, bool defaultValue)
            : base(propertyName, type)

        {
            _defaultValue = defaultValue;
        }

        internal BoolProperty(string propertyName, PropertyType type, bool defaultValue, PropertyManager.EStorageLocation location)
            : base(propertyName, type, location)
        {
            _defaultValue = defaultValue;
        }

        internal void RunConversion()
        {
            bool exists = default(bool);
            string str = getStringValue("", ref exists);
            if (!exists)
            {
                return;
            }
            bool tryResult = default(bool);
            // bool.TryParse accepts True or False in any case and leaves other text alone; if
            // Remove leaves nothing stored, the setter's !Exists test forces the write even when
            // the parsed value equals the current one.
            if (bool.TryParse(str, out tryResult))
            {
                Remove();
                Value = tryResult;
            }
        }


        public virtual bool Value
        {
            get
            {
                int defaultValue = (DefaultValue ? 1 : 0);
                bool exists = default(bool);
                // Only a stored 1 reads as true; any other integer, such as 2, reads as false.
                return getIntValue(defaultValue, ref exists) == 1;
            }
            set
            {
                // Skips the write and change event for an unchanged value, but still writes when
                // nothing is stored yet.
                if (Value != value || !Exists)
                {
                    setIntValue(value ? 1 : 0);
                    raiseLocalPropertyChanged();
                }
            }
        }

        public virtual bool DefaultValue
        {
            get
            {
                return _defaultValue;
            }
            set
            {
                _defaultValue = value;
                setDefaultValue(value ? 1 : 0);
            }
        }

        public override bool Exists
        {
            get
            {
                bool exists = default(bool);
                getIntValue(DefaultValue ? 1 : 0, ref exists);
                return exists;
            }
        }
    }
}
