/*
 * Encrypts and decrypts strings with AES, using a fixed key and IV built from the UTF-8 bytes of
 * the two strings, so Decrypt reverses Encrypt. Encrypt writes the text through a CryptoStream and
 * returns Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalraVan.Modules.Core.Classes
{
    class StringEncoder
    {
        // 🔐 32 کاراکتر = 256 بیت
        private static readonly string Key = "12345678901234567890123456789012";  

        // 🔒 16 کاراکتر = 128 بیت
        private static readonly string IV  = "1234567890123456";                   

        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(Key);
                aes.IV  = Encoding.UTF8.GetBytes(IV);

                var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (var ms = new MemoryStream())
                {
                    // The writer and the crypto stream are disposed before ms.ToArray, which
                    // flushes the final padded block.
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    using (var sw = new StreamWriter(cs))
                    {
                        sw.Write(plainText);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(Key);
                aes.IV  = Encoding.UTF8.GetBytes(IV);

                var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                // Text that is not valid Base64 throws a FormatException. Ciphertext not made with
                // this key and IV usually fails when the padding is removed.
                using (var ms = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs))
                {
                    return sr.ReadToEnd();
                }
            }
        }
        
      
    }
    
}
