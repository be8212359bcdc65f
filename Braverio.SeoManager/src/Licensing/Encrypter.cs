using System;
using System.Security.Cryptography;
using System.Text;

namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Encrypts the values the add-on keeps in its own stores (AES, key derived from the add-on's name).
    /// </summary>
    public static class Encrypter
    {
        private static byte[] Key
        {
            // SHA-256 gives 32 bytes, so this is AES-256. The key comes from the type's full name,
            // so renaming the class or namespace makes stored values unreadable.
            get { return SHA256.HashData(Encoding.UTF8.GetBytes(typeof(Encrypter).FullName)); }
        }

        public static string EncryptString(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // The output is the 16-byte IV followed by the ciphertext, Base64-encoded. Each
                // Aes instance gets its own random IV.
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string DecryptString(string cipher)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // The first 16 bytes are read back as the IV. Input shorter than 16 bytes or with
                // bad padding throws.
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }
    }
}
