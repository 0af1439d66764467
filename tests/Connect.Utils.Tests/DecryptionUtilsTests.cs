/*
 * Checks the two AES-CBC layouts that DecryptionUtils reads: DecryptStringWithAes takes a 16-byte
 * IV in front of the ciphertext, or a zero IV when the text is a single block, and
 * DecryptStringWithAesV2 takes the IV behind it. The tests build their inputs with Encrypt, using
 * the shared Key and Iv.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace Connect.Utils.Tests
{
    public class DecryptionUtilsTests
    {
        private const string Key = "0123456789abcdef0123456789abcdef";
        private static readonly byte[] Iv = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        private static byte[] Encrypt(string plainText, byte[] iv)
        {
            using (var aes = Aes.Create())
            {
                // The 32 characters of Key give 32 UTF-8 bytes, so this is an AES-256 key.
                aes.Key = Encoding.UTF8.GetBytes(Key);
                return aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv);
            }
        }

        [Fact]
        public void DecryptStringWithAes_TakesTheIvInFrontOrAZeroIvForOneBlock()
        {
            var withIv = Convert.ToBase64String(Iv.Concat(Encrypt("instrument secret", Iv)).ToArray());
            // "secret" is 6 bytes, which padding fills to one 16-byte block, so this text is 16
            // bytes with no IV. "instrument secret" is 17 bytes, which makes two blocks, or 48
            // bytes with its IV in front.
            var oneBlock = Convert.ToBase64String(Encrypt("secret", new byte[16]));

            Assert.Equal("instrument secret", DecryptionUtils.DecryptStringWithAes(Key, withIv));
            Assert.Equal("secret", DecryptionUtils.DecryptStringWithAes(Key, oneBlock));
        }

        [Fact]
        public void DecryptStringWithAesV2_TakesTheIvBehind()
        {
            var text = Convert.ToBase64String(Encrypt("instrument secret", Iv).Concat(Iv).ToArray());

            Assert.Equal("instrument secret", DecryptionUtils.DecryptStringWithAesV2(Key, text));
        }

        [Fact]
        public void Decrypt_RejectsAMissingKeyAndBadTexts()
        {
            var text = Convert.ToBase64String(Iv.Concat(Encrypt("instrument secret", Iv)).ToArray());

            Assert.Throws<ArgumentNullException>(() => DecryptionUtils.DecryptStringWithAes("", text));
            Assert.Throws<ArgumentNullException>(() => DecryptionUtils.DecryptStringWithAesV2(null, text));
            Assert.Throws<CryptographicException>(() => DecryptionUtils.DecryptStringWithAes("fedcba9876543210fedcba9876543210", text));
            Assert.Throws<CryptographicException>(() => DecryptionUtils.DecryptStringWithAes(Key, "not base64!"));
            // Sixteen bytes in the IV-behind layout leave no ciphertext at all.
            Assert.Throws<ArgumentException>(() => DecryptionUtils.DecryptStringWithAesV2(Key, Convert.ToBase64String(new byte[16])));
        }
    }
}
