namespace gardaLia.ViewModels.DebugVM
{
    /// <summary>
    /// Row for an encrypted string setting; Value is the clear text the property decrypts and
    /// encrypts again when set.
    /// </summary>
    public class EncryptedStringPropertyVM : StringPropertyVM
    {
        public EncryptedStringPropertyVM(Engine.EncryptedStringProperty p, string category, bool isReadOnly) : base(p, category, isReadOnly)
        {
        }
    }
}
