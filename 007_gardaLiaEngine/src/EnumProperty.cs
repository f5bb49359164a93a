/*
 * Stores an enum setting as its integer value through the CoreProperty int helpers and turns it
 * back into the enum with Enum.ToObject on read. Exists and SendDefaultToCore read with the
 * default as fallback and use the store's flag to tell whether anything is stored.
 */
using System;
using WillowPM;

namespace gardaLia.Engine
{
    public partial class EnumProperty<EnumType> : CoreProperty
        where EnumType : Enum
    {
        private readonly EnumType _defaultValue;

        public EnumType Value
        {
            get
            {
                bool exists = default(bool);
                // Unboxing through (int)(object) works only for enums whose underlying type is
                // int; Enum.ToObject also accepts stored integers that name no member.
                EnumType result = (EnumType)Enum.ToObject(typeof(EnumType), getIntValue((int)(object)_defaultValue, ref exists));
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                // Compares the integer forms, and still writes an equal value when nothing is
                // stored yet.
                if ((int)(object)value != (int)(object)Value || !Exists)
                {
                    setIntValue((int)(object)value);
                    raiseLocalPropertyChanged();
                }
            }
        }

        public EnumType DefaultValue => _defaultValue;

        public override bool Exists
        {
            get
            {
                bool result = default(bool);
                getIntValue((int)(object)_defaultValue, ref result);
                return result;
            }
        }

        internal override void SendDefaultToCore()
        {
            bool value = default(bool);
            getIntValue((int)(object)_defaultValue, ref value);
            if (!value)
            {
                EnumType _defaultValue2 = _defaultValue;
                setIntValue((int)(object)_defaultValue2);
                Send();
            }
        }

        public EnumProperty(string propertyName, PropertyType type, EnumType defaultValue, PropertyManager.EStorageLocation location)
            : base(propertyName, type, location)
        {
            _defaultValue = defaultValue;
        }
    }
}
