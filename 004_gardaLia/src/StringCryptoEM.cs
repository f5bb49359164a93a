/*
 * Encrypts text under a key as Base64 of a random IV followed by AES-CBC cipher text, and decrypts
 * such strings back. Both directions get their cipher from CreateAes, which stretches the key with
 * PBKDF2 under one fixed salt, so a given key always yields the same AES key and only the IV
 * differs between encryptions.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace gardaLia
{
    /// <summary>
    /// Encryption of the PINs kept for saved users, each keyed by its user name (AES). Text that
    /// does not decrypt (such as the INVALID marker) comes back unchanged.
    /// </summary>
    public static class StringCryptoEM
    {
        /// <summary>
        /// Shared by every key; a different salt would make earlier stored strings fail to decrypt,
        /// so Decrypt would return them unchanged.
        /// </summary>
        private static readonly byte[] salt = Encoding.UTF8.GetBytes("gardaLia.LoginHelpers");

        public static string Encrypt(this string text, string key)
        {
            using (Aes aes = CreateAes(key))
            {
                // A fresh IV on each call makes two encryptions of one PIN differ; it is stored in
                // front of the cipher text.
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text ?? string.Empty);
                byte[] cipher = aes.EncryptCbc(plain, aes.IV);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(this string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (Aes aes = CreateAes(key))
                {
                    int ivLength = aes.BlockSize / 8;
                    // The first block (16 bytes) is the IV, so data no longer than that carries no
                    // cipher text.
                    if (data.Length <= ivLength)
                        return text;
                    byte[] iv = new byte[ivLength];
                    Array.Copy(data, iv, ivLength);
                    return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return text;
            }
        }

        private static Aes CreateAes(string key)
        {
            Aes aes = Aes.Create();
            // 10000 SHA-256 iterations give 32 bytes, an AES-256 key; a null key counts as empty.
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key ?? string.Empty), salt, 10000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
