// Stand-in for PROCNASA's AES-256 helper: Base64 of IV + ciphertext under a key derived from a passphrase.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public static class CLS_Encryption
    {
        private static readonly byte[] Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("LORVAVEX.PROCNASA"));

        public static string AES256_Encrypt(string text)
        {
            using (var aes = new AesManaged { KeySize = 256, Key = Key })
            {
                aes.GenerateIV();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(text);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string AES256_Decrypt(string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (var aes = new AesManaged { KeySize = 256, Key = Key })
            {
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                using (var ms = new MemoryStream(all, 16, all.Length - 16))
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(cs, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
