using System;
using StandIn;

namespace gardaLia.Engine
{
    // The store-level members: named values read and written directly, and the start-up pass.
    public partial class PropertyManager
    {
        public enum EStorageLocation
        {
            Persistent = 0,
            Temporary = 1,
            User = 2,
        }

        static PropertyManager()
        {
            RingsBeforeGreeting = new IntProperty("RingsBeforeGreeting", PropertyType.User);
            NatTraversal = new EnumProperty<SipNatTraversal>("NatTraversalSIP", PropertyType.System);
        }

        /// <summary>
        /// Opens the store, runs the upgrade pass for this software version and starts raising the
        /// change events of the greeting and NAT settings.
        /// </summary>
        public static void Initialize(Version softwareVersion)
        {
            if (initialized)
                return;
            IsDebugMode = GetPropertyBool("DebugMode", false);
            UpdateProperties(softwareVersion);
            RingsBeforeGreeting.PropertyChanged += OnRingsBeforeGreetingPropertyChanged;
            GreetingPreference.PropertyChanged += OnGreetingPreferencePropertyChanged;
            NatTraversal.PropertyChanged += OnNatTraversalPropertyChanged;
            initialized = true;
            raise_Initialized();
        }

        public static string GetPropertyString(string propertyName, string defaultValue)
        {
            return PropertyStore.GetString(propertyName, defaultValue, out _);
        }

        public static int GetPropertyInt(string propertyName, int defaultValue)
        {
            return PropertyStore.GetInt(propertyName, defaultValue, out _);
        }

        public static int SetPropertyValue(string propertyName, string value)
        {
            PropertyStore.SetString(propertyName, value);
            return 0;
        }

        public static int SetPropertyValue(string propertyName, int value)
        {
            PropertyStore.SetInt(propertyName, value);
            return 0;
        }

        /// <summary>Reports a value set by name to the core as a user setting.</summary>
        public static void SendUserSetting(string propertyName)
        {
            string value = PropertyStore.GetString(propertyName, null, out bool exists);
            if (!exists)
                value = PropertyStore.GetInt(propertyName, 0, out exists).ToString();
            if (exists)
                Host.PropertySent(propertyName, value, (int)PropertyType.User);
        }

        public static void RemoveProperty(string propertyName)
        {
            PropertyStore.Remove(propertyName);
        }

        /// <summary>Drops the settings that belong to the signed-in user; they come again from the core.</summary>
        public static void RemoveUserSettings()
        {
            PropertyStore.RemoveWhere((int)PropertyType.User, (int)EStorageLocation.User);
        }

        public static void ForceSave()
        {
            FlushProperties();
        }
    }
}
