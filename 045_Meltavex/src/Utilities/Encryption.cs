using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Meltavex.Utilities
{
    /// <summary>
    /// Hashing and symmetric encryption with a caller's key: AES-256 with key and IV derived from
    /// key and salt (PBKDF2, 1000 rounds); the cipher text is base64.
    /// </summary>
    public static class Encryption
    {
        private const int Iterations = 1000;

        /// <summary>
        /// SHA-256 of the UTF-8 bytes of the text.
        /// </summary>
        public static byte[] GetHash(string text)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            }
        }

        public static string Encrypt(string message, byte[] key, byte[] salt)
        {
            using (Aes aes = CreateAes(key, salt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(message ?? string.Empty);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Reverses <see cref="Encrypt"/>; success is false, and the result null, when the text is
        /// not base64 or was not encrypted with this key and salt.
        /// </summary>
        public static string Decrypt(string encryptedMessage, byte[] key, byte[] salt, out bool success)
        {
            try
            {
                using (Aes aes = CreateAes(key, salt))
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] cipher = Convert.FromBase64String(encryptedMessage);
                    string message = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    success = true;
                    return message;
                }
            }
            catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentNullException)
            {
                success = false;
                return null;
            }
        }

        private static Aes CreateAes(byte[] key, byte[] salt)
        {
            using (var derive = new Rfc2898DeriveBytes(key, salt, Iterations))
            {
                Aes aes = Aes.Create();
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
                return aes;
            }
        }
    }
}
