using System;
using System.Security.Cryptography;
using System.Text;

namespace CloudCanvas.CloudGem
{
    /// <summary>
    /// AES encryption of local files with the key this class holds; each cipher text starts with
    /// its own fresh IV.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("CloudCanvas.CloudGem.Encryption"));
        private const int IvLength = 16;

        public static byte[] Encrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                byte[] cipherText = aes.EncryptCbc(data, aes.IV);
                byte[] result = new byte[IvLength + cipherText.Length];
                aes.IV.CopyTo(result, 0);
                cipherText.CopyTo(result, IvLength);
                return result;
            }
        }

        /// <summary>
        /// Null (a missing file) gives an empty array.
        /// </summary>
        public static byte[] Decrypt(byte[] data)
        {
            if (data == null)
            {
                return Array.Empty<byte>();
            }
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return aes.DecryptCbc(data.AsSpan(IvLength), data.AsSpan(0, IvLength));
            }
        }
    }
}
