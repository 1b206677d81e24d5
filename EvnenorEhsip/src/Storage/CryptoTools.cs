/*
 * Turns text into AES ciphertext and back for storage, and hashes strings with MD5. Each call
 * builds a new Aes whose key and IV both come from PBKDF2 over the app's CryptoPassword and
 * CryptoSalt. Stored data can therefore be read back only while those two values stay the same.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Evnenor.MobileCore;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Storage
{
    /// <summary>
    /// Encrypts the stored files with AES, keyed from the app's CryptoPassword and CryptoSalt.
    /// </summary>
    public static class CryptoTools
    {
        public static byte[] EncryptAes(string plain)
        {
            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(plain);
                return encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
            }
        }

        public static string DecryptAes(byte[] cipher)
        {
            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        public static byte[] CreateMd5Hash(string key)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        static Aes CreateAes()
        {
            // Application.Current must implement IMobileApp, or this cast throws.
            var app = (IMobileApp)Application.Current;
            var aes = Aes.Create();
            // The key and IV are consecutive reads from one derivation stream, 32 bytes and then
            // 16. Changing that order or the 1000 iterations would leave files stored earlier
            // unreadable.
            using (var derived = new Rfc2898DeriveBytes(app.CryptoPassword, app.CryptoSalt, 1000))
            {
                aes.Key = derived.GetBytes(32);
                aes.IV = derived.GetBytes(16);
            }
            return aes;
        }
    }
}
