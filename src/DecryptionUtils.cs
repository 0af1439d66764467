using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Connect.Utils
{
    /// <summary>
    /// The class for AES Decryption in Connect.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public static class DecryptionUtils
    {
        /// <summary>
        /// AES block length in bytes. It is also the IV length, since an AES IV always equals the
        /// block size.
        /// </summary>
        private const int aesBlockSize128Bit = 16;

        /// <summary>
        /// Decrypts the encrypted message with provided key.
        /// </summary>
        /// <param name="key">The key to use for decryption.</param>
        /// <param name="cipherText">The cipher text to be decrypted.</param>
        /// <returns>Return the decrypted message.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the key is null or empty.</exception>
        /// <exception cref="CryptographicException">Thrown if the string is null or incorrect.</exception>
        public static string DecryptStringWithAes(string key, string cipherText)
        {
            // An empty key is rejected up front as ArgumentNullException rather than surfacing
            // later as a key-size error.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            try
            {
                byte[] initVector = new byte[aesBlockSize128Bit];
                byte[] actualCipher;
                // The expected layout is IV then cipher. For example, a 48-byte payload gives the
                // IV from bytes 0-15 and 32 cipher bytes from 16-47.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                if (cipherBytes.Length > aesBlockSize128Bit)
                {
                    initVector = new byte[aesBlockSize128Bit];
                    actualCipher = new byte[cipherBytes.Length - initVector.Length];
                    Buffer.BlockCopy(cipherBytes, 0, initVector, 0, initVector.Length);
                    Buffer.BlockCopy(cipherBytes, initVector.Length, actualCipher, 0, actualCipher.Length);
                }
                else
                {
                    // Payloads of 16 bytes or fewer are decrypted whole, using the IV array
                    // allocated above.
                    actualCipher = cipherBytes;
                }

                using (Aes aes = Aes.Create())
                {
                    // The key's UTF-8 bytes are the AES key, so the string must encode to 16, 24
                    // or 32 bytes. Any other length makes the Key setter throw.
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = initVector;

                    using (MemoryStream ms = new MemoryStream(actualCipher))
                    {
                        using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                        {
                            using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                            {
                                using (StreamReader sr = new StreamReader(cs))
                                {
                                    return sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure here, including bad Base64 and key-size errors, is rethrown as
                // CryptographicException with the original as the inner exception.
                throw new CryptographicException("", ex);
            }
        }

        /// <summary>
        /// Decrypts the encrypted message with strongly encrypted message and key.
        /// </summary>
        /// <param name="key">The key to use for decryption.</param>
        /// <param name="encryptedText">The cipher text to be decrypted.</param>
        /// <returns>Return the decrypted message.</returns>
        public static string DecryptStringWithAesV2(string key, string encryptedText)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            // Base64 and decryption errors propagate unwrapped here, unlike DecryptStringWithAes.
            var cipherArr = Convert.FromBase64String(encryptedText);
            // Payloads of 16 bytes or fewer hold no cipher part and are rejected.
            if (cipherArr.Length <= aesBlockSize128Bit)
                throw new ArgumentException("The encrypted text is not correct.");

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);

                // V2 stores the IV after the cipher. For example, a 48-byte payload gives cipher
                // bytes 0-31 and IV bytes 32-47.
                var pbCipherU8Length = cipherArr.Length - aesBlockSize128Bit;
                byte[] pbInitVector = new byte[aesBlockSize128Bit];
                Array.Copy(cipherArr, pbCipherU8Length, pbInitVector, 0, aesBlockSize128Bit);
                aes.IV = pbInitVector;

                byte[] actualCipher = new byte[pbCipherU8Length];
                Array.Copy(cipherArr, 0, actualCipher, 0, pbCipherU8Length);

                using (MemoryStream ms = new MemoryStream(actualCipher))
                {
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cs))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
