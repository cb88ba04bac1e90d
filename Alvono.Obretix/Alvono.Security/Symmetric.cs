/*
 * Encrypts and decrypts with Rijndael, taking either a raw key and IV or a password from which
 * both are derived. The string overloads encode text as UTF-16 and carry the ciphertext as base64.
 * Decrypt(string) therefore accepts only output of Encrypt(string) made with the same password.
 */
#define TRACE
using System;
using System.IO;
using System.Security.Cryptography;


namespace Alvono.Security
{
    public class Symmetric
    {
        /// <summary>
        /// Used by every derivation, so the same password always yields the same key and IV.
        /// </summary>
        private static byte[] Salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


        enum CryptoTransform
        {
            Encryption,
            Decryption
        }

        private static byte[] Transform(CryptoTransform type, byte[] data, byte[] key, byte[] iv)
        {
            Rijndael engine = Rijndael.Create();
            engine.Key = key;
            engine.IV = iv;
            // Rijndael.Create uses CBC mode with PKCS7 padding by default.
            ICryptoTransform transform = (type == CryptoTransform.Encryption) ? engine.CreateEncryptor() : engine.CreateDecryptor();
            MemoryStream storage = new MemoryStream();
            CryptoStream crypto = new CryptoStream(storage, transform, CryptoStreamMode.Write);
            crypto.Write(data, 0, data.Length);
            // Closing the CryptoStream writes the final padded block. ToArray still works on the
            // closed MemoryStream.
            crypto.Close();
            return storage.ToArray();
        }

        public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {
            return Transform(CryptoTransform.Encryption, clearData, key, iv);
        }

        public static byte[] Encrypt(byte[] clearData, string password)
        {
            PasswordDeriveBytes derivator = new PasswordDeriveBytes(password, Salt);
            // The first 32 derived bytes form a 256-bit key and the next 16 form the IV, which
            // matches the 128-bit block. The order of the two GetBytes calls matters.
            return Encrypt(clearData, derivator.GetBytes(32), derivator.GetBytes(16));
        }

        public static string Encrypt(string clearText, string password)
        {
            return Convert.ToBase64String(Encrypt(
                System.Text.Encoding.Unicode.GetBytes(clearText),
                password));
        }

        public static byte[] Decrypt(byte[] encryptedData, byte[] key, byte[] iv)
        {
            return Transform(CryptoTransform.Decryption, encryptedData, key, iv);
        }

        public static byte[] Decrypt(byte[] encryptedData, string password)
        {
            PasswordDeriveBytes derivator = new PasswordDeriveBytes(password, Salt);
            // Derives in the same order as Encrypt, so the same password gives the same key and
            // IV.
            return Decrypt(encryptedData, derivator.GetBytes(32), derivator.GetBytes(16));
        }

        public static string Decrypt(string encryptedText, string password)
        {
            return System.Text.Encoding.Unicode.GetString(Decrypt(
                Convert.FromBase64String(encryptedText),
                password));
        }
    }
}
