/*
 * Presents a boolean as the inverse of what BoolProperty stores.
 */
using WillowPM;

namespace gardaLia.Engine
{
    public partial class NegatedBoolProperty : BoolProperty

    {
        public NegatedBoolProperty(string name, PropertyType type, bool defaultValue, StorageLocation location)
            : base(name, type, defaultValue, (PropertyManager.EStorageLocation)location)
        {
        }

        public NegatedBoolProperty(string name, PropertyType type, bool defaultValue)
            : base(name, type, defaultValue)
        {
        }

        public override bool Value
        {
            get
            {
                // BoolProperty reads DefaultValue virtually, so the stored bit is the negation of
                // the public one: a default of true reads here as false, SendDefaultToCore stores
                // 0, and Value returns !(0 == 1), which is true.
                return !base.Value;
            }
            set
            {
                bool num = !value;
                base.Value = num;
            }
        }

        public override bool DefaultValue
        {
            get
            {
                return !base.DefaultValue;
            }
        }
    }
}
