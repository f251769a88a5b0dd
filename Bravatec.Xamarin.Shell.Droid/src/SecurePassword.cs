using System;
using System.Security.Cryptography;
using System.Text;

namespace Bravatec.Xamarin.Droid
{
    /// <summary>
    /// Encrypts text with a password (AES-GCM, key derived from the password with PBKDF2 and a random salt).
    /// Decrypting with another password throws a CryptographicException.
    /// </summary>
    public static class SecurePassword
    {
        const int SaltSize = 16, NonceSize = 12, TagSize = 16, Iterations = 10000;

        /// <summary>Base64 of salt, nonce, tag and cipher text.</summary>
        public static string Encrypt(string textToEncrypt, string encryptionPassword)
        {
            var plain = Encoding.UTF8.GetBytes(textToEncrypt);
            var output = new byte[SaltSize + NonceSize + TagSize + plain.Length];
            var salt = output.AsSpan(0, SaltSize);
            var nonce = output.AsSpan(SaltSize, NonceSize);
            RandomNumberGenerator.Fill(salt);
            RandomNumberGenerator.Fill(nonce);
            using (var aes = new AesGcm(Key(encryptionPassword, salt), TagSize))
                aes.Encrypt(nonce, plain, output.AsSpan(SaltSize + NonceSize + TagSize), output.AsSpan(SaltSize + NonceSize, TagSize));
            return Convert.ToBase64String(output);
        }

        /// <summary>The text Encrypt was given; an empty string for empty input (nothing stored).</summary>
        public static string Decrypt(string textToDecrypt, string decryptionPassword)
        {
            if (string.IsNullOrEmpty(textToDecrypt))
                return "";
            var input = Convert.FromBase64String(textToDecrypt);
            var plain = new byte[input.Length - SaltSize - NonceSize - TagSize];
            using (var aes = new AesGcm(Key(decryptionPassword, input.AsSpan(0, SaltSize)), TagSize))
                aes.Decrypt(input.AsSpan(SaltSize, NonceSize), input.AsSpan(SaltSize + NonceSize + TagSize), input.AsSpan(SaltSize + NonceSize, TagSize), plain);
            return Encoding.UTF8.GetString(plain);
        }

        static byte[] Key(string password, ReadOnlySpan<byte> salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, Iterations, HashAlgorithmName.SHA256, 32);
        }
    }
}
