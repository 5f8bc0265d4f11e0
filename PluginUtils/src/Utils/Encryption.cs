/*
 * Encrypts text with AES under a fixed key hashed from a constant phrase, returning Base64 of the
 * IV followed by the cipher text; Decrypt splits the two apart again and reverses each step.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
    /// <summary>
    /// AES encryption of the licence file's text, with a random IV stored in front of the cipher text.
    /// </summary>
    public static class Encryption
    {
        static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("PluginUtils license file"));

        public static string Encrypt(string text)
        {
            using var aes = Aes.Create();
            aes.Key = key;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            // Each Aes instance starts with a fresh random IV, so the same text encrypts
            // differently each time; prepending the IV lets Decrypt recover it.
            return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
        }

        public static string Decrypt(string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using var aes = Aes.Create();
            aes.Key = key;
            // The first 16 bytes, one AES block, are the IV; the rest is cipher text.
            aes.IV = data.Take(16).ToArray();
            byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
