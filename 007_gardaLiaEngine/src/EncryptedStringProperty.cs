/*
 * Keeps a string property encrypted at rest. Values are protected with Windows DPAPI for the
 * current user and stored as Base64 text through the StringProperty helpers, while Value hands
 * plain text to callers.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using WillowPM;

namespace gardaLia.Engine
{
    public partial class EncryptedStringProperty : StringProperty
    {
        public override string Value
        {
            get
            {
                // Encrypting the default lets the fallback pass through Decrypt like any stored
                // value.
                string encryptedDefaultValue = Encrypt(_defaultValue);
                bool exists = default(bool);
                string encryptedValue = getStringValue(encryptedDefaultValue, ref exists);
                return Decrypt(encryptedValue);
            }
            set
            {
                // Compares with the decrypted current value, so assigning the same plain text
                // writes nothing and raises no event.
                if (!(Value == value))
                {
                    string encryptedValue = Encrypt(value);
                    setStringValue(encryptedValue);
                    raiseLocalPropertyChanged();
                }
            }
        }

        private string Encrypt(string unencryptedValue)
        {
            GC.KeepAlive(this);
            // With CurrentUser scope only the same Windows user account can unprotect the bytes,
            // and text round-trips only as far as Encoding.Default can represent it.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Default.GetBytes(unencryptedValue), null, DataProtectionScope.CurrentUser));
        }

        private string Decrypt(string encryptedValue)
        {
            byte[] encryptedBytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedValue), null, DataProtectionScope.CurrentUser);
            string result = Encoding.Default.GetString(encryptedBytes);
            GC.KeepAlive(this);
            return result;
        }

        public EncryptedStringProperty(string name, PropertyType type, string defaultValue, PropertyManager.EStorageLocation location)
            : base(name, type, defaultValue, location)
        {

        }

        public EncryptedStringProperty(string name, PropertyType type, string defaultValue)
            : base(name, type, defaultValue)


        {
        }
    }
}
