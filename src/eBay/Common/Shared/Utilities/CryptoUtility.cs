/*
 * Wraps the Windows cryptography APIs to hash strings with SHA-1, generate random bytes, and
 * encode data as hex or Base64. Text is always converted to bytes as UTF-8.
 */
using System;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using Windows.Security.Cryptography.Core;
using System.Security;

namespace eBay.Common.Shared.Utilities
{
    public class CryptoUtility
    {
        /// <summary>
        /// Hashes the UTF-8 bytes of input and returns the 20-byte digest as Base64, which is 28
        /// characters long.
        /// </summary>
        public static string GetSHA1Hash(string input)
        {
            IBuffer inputBuffer = CryptographicBuffer.ConvertStringToBinary(input, BinaryStringEncoding.Utf8);
            HashAlgorithmProvider algorithmProvider = HashAlgorithmProvider.OpenAlgorithm("SHA1");

            IBuffer hashed = algorithmProvider.HashData(inputBuffer);
            return CryptographicBuffer.EncodeToBase64String(hashed);
        }

        /// <summary>
        /// Recomputes the hash of input and compares it with hash using an ordinal comparison that
        /// ignores case.
        /// </summary>
        public static bool VerifySHA1Hash(string input, string hash)
        {
            string hashOfInput = GetSHA1Hash(input);
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(hashOfInput, hash))
                return true;

            return false;
        }

        public static byte[] FillWithRandomData(int inNumberOfBytes)
        {
            // The count is cast to uint before the buffer is generated.
            IBuffer output = CryptographicBuffer.GenerateRandom((uint)inNumberOfBytes);

            byte[] result = new byte[output.Length];
            CryptographicBuffer.CopyToByteArray(output, out result);

            return result;
        }

        /// <summary>
        /// Encodes each byte as two hex characters, so 16 bytes become a 32-character string.
        /// </summary>
        public static string ConvertDataToString(byte[] inData)
        {
            IBuffer buffer = CryptographicBuffer.CreateFromByteArray(inData);
            return CryptographicBuffer.EncodeToHexString(buffer);
        }

        public static string ConvertStringToBase64String(string inString)
        {
            // A null or empty string returns null, not an empty string. Otherwise "abc" becomes
            // "YWJj".
            if (string.IsNullOrEmpty(inString))
                return null;

            IBuffer buffer = CryptographicBuffer.ConvertStringToBinary(inString, BinaryStringEncoding.Utf8);
            return CryptographicBuffer.EncodeToBase64String(buffer);
        }

    }
}
