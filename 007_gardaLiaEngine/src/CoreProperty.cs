/*
 * Base class for the typed settings. Subclasses read and write their value through the protected
 * helpers, each of which addresses the property store by this property's name, with its type and
 * storage location. Send reads whatever is stored and reports it as text. Remove deletes the entry
 * and raises PropertyChanged only when something was actually removed.
 */
using System;
using System.ComponentModel;
using StandIn;

namespace gardaLia.Engine
{
    /// <summary>
    /// Base of the typed settings: one named value in the engine's property store, with the type
    /// that decides where Send reports it (user settings, phone settings, or nowhere for local ones).
    /// </summary>
    public abstract class CoreProperty : IDisposable
    {
        private readonly string _name;
        private readonly PropertyType _type;
        private readonly int _location;

        public event PropertyChangedEventHandler PropertyChanged;

        protected CoreProperty(string name, PropertyType type)
            : this(name, type, PropertyManager.EStorageLocation.Persistent)
        {
        }

        protected CoreProperty(string name, PropertyType type, PropertyManager.EStorageLocation location)
        {
            _name = name;
            _type = type;
            // Stored as an int, the form every PropertyStore setter takes.
            _location = (int)location;
        }

        /// <summary>
        /// Converts the other library's storage-location enum by cast, so its numeric values must
        /// match PropertyManager.EStorageLocation.
        /// </summary>
        protected CoreProperty(string name, PropertyType type, WillowPM.PropertyManager.EStorageLocation location)
            : this(name, type, (PropertyManager.EStorageLocation)location)
        {
        }

        public string Name { get { return _name; } }

        public PropertyType Type { get { return _type; } }

        public abstract bool Exists { get; }

        internal virtual void SendDefaultToCore()
        {
        }

        /// <summary>Reports the current value to the core: user settings for User, phone settings for Phone.</summary>
        public void Send()
        {
            bool exists = false;
            // The value is looked up as a string first, then as an Int64, then as an int. When
            // none exists, the int lookup's default gives "0", so a missing property is still sent
            // as "0".
            string text = PropertyStore.GetString(_name, null, out exists);
            if (!exists)
            {
                long number = PropertyStore.GetInt64(_name, 0, out exists);
                text = exists ? number.ToString() : PropertyStore.GetInt(_name, 0, out exists).ToString();
            }
            // Only User properties reach CoreService as a user-setting change; every type,
            // including local ones, is passed on to Host.PropertySent with its type number.
            if (_type == PropertyType.User)
                CoreService.LocalUserSettingChanged(_name, text);
            Host.PropertySent(_name, text, (int)_type);
        }

        public void Remove()
        {
            if (PropertyStore.Remove(_name))
                raiseLocalPropertyChanged();
        }

        protected void raiseLocalPropertyChanged()
        {
            // The handler is copied to a local so that unsubscribing between the check and the
            // call cannot leave a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(_name));
        }

        protected int getIntValue(int defaultValue, ref bool exists)
        {
            return PropertyStore.GetInt(_name, defaultValue, out exists);
        }

        protected void setIntValue(int value) { PropertyStore.SetInt(_name, value, (int)_type, _location); }

        protected string getStringValue(string defaultValue, ref bool exists)
        {
            return PropertyStore.GetString(_name, defaultValue, out exists);
        }

        protected void setStringValue(string value) { PropertyStore.SetString(_name, value, (int)_type, _location); }

        protected long getInt64Value(ref bool exists) { return PropertyStore.GetInt64(_name, 0, out exists); }

        protected void setInt64Value(long value) { PropertyStore.SetInt64(_name, value, (int)_type, _location); }

        /// <summary>Tells the store the default; kept in the temporary location, so it is never written out.</summary>
        protected void setDefaultValue(int value)
        {
            // Kept under a separate key, "default:" plus the name, so it never replaces the real
            // value stored under the name itself.
            PropertyStore.SetInt("default:" + _name, value, (int)PropertyType.LocalDevice, (int)PropertyManager.EStorageLocation.Temporary);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Subclasses do their cleanup in Dispose(bool); SuppressFinalize skips finalization
            // for objects already disposed.
            GC.SuppressFinalize(this);
        }
    }
}
