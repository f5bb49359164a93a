/*
 * Adds shorter constructor overloads to the property classes. Each one only forwards to a fuller
 * constructor of the same class, filling in a default value or moving it into the (name, type,
 * default) order.
 */
using System;

namespace gardaLia.Engine
{
    // The constructor shapes PropertyManager and the program call: (name, type) takes the type's
    // zero value as default, (name, default, type) names it first.
    public partial class BoolProperty
    {
        public BoolProperty(string propertyName, PropertyType type) : this(propertyName, type, false) { }
        /// <summary>
        /// The default can come before or after the type. The swapped argument types (bool against
        /// PropertyType) keep the two three-argument overloads from colliding, and this one just
        /// reorders the arguments.
        /// </summary>
        public BoolProperty(string propertyName, bool defaultValue, PropertyType type) : this(propertyName, type, defaultValue) { }
    }

    public partial class NegatedBoolProperty
    {
        public NegatedBoolProperty(string name, PropertyType type) : this(name, type, false) { }
    }

    public partial class IntProperty
    {
        public IntProperty(string propertyName, PropertyType type) : this(propertyName, type, 0) { }
        public IntProperty(string propertyName, int defaultValue, PropertyType type) : this(propertyName, type, defaultValue) { }
    }

    public partial class StringProperty
    {
        /// <summary>
        /// A string property built without a default starts from the empty string, not null.
        /// </summary>
        public StringProperty(string propertyName, PropertyType type) : this(propertyName, type, "") { }
        public StringProperty(string propertyName, string defaultValue, PropertyType type) : this(propertyName, type, defaultValue) { }
    }

    public partial class EncryptedStringProperty
    {
        public EncryptedStringProperty(string name, PropertyType type) : this(name, type, "") { }
    }

    public partial class EnumProperty<EnumType>
    {
        /// <summary>
        /// Enum.ToObject(typeof(EnumType), 0) gives the value whose underlying number is 0, even
        /// when no member of EnumType is declared with 0. For example, an enum whose first member
        /// is 1 gets an unnamed default.
        /// </summary>
        public EnumProperty(string propertyName, PropertyType type)
            : this(propertyName, type, (EnumType)Enum.ToObject(typeof(EnumType), 0)) { }
        public EnumProperty(string propertyName, EnumType defaultValue, PropertyType type)
            : this(propertyName, type, defaultValue) { }
        /// <summary>
        /// Both shorter enum forms end here and add Persistent storage. An enum property is stored
        /// elsewhere only when the four-argument constructor is called directly.
        /// </summary>
        public EnumProperty(string propertyName, PropertyType type, EnumType defaultValue)
            : this(propertyName, type, defaultValue, PropertyManager.EStorageLocation.Persistent) { }
    }
}
