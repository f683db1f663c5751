// Stand-in for Windows.Security.Cryptography(.Core) and
// Windows.Security.ExchangeActiveSyncProvisioning: real SHA-1, base64, hex and random bytes from
// .NET, and the device strings from Environment.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Windows.Storage.Streams;

namespace Windows.Security.Cryptography
{
    public enum BinaryStringEncoding { Utf8, Utf16LE, Utf16BE }

    /// <summary>An IBuffer over a byte array.</summary>
    public class ByteBuffer : IBuffer
    {
        public ByteBuffer(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public uint Length { get { return (uint)Data.Length; } }
    }

    public static class CryptographicBuffer
    {
        public static IBuffer ConvertStringToBinary(string value, BinaryStringEncoding encoding)
        {
            Encoding enc = encoding == BinaryStringEncoding.Utf8 ? Encoding.UTF8
                : encoding == BinaryStringEncoding.Utf16LE ? Encoding.Unicode : Encoding.BigEndianUnicode;
            return new ByteBuffer(enc.GetBytes(value));
        }

        public static string EncodeToBase64String(IBuffer buffer)
        {
            return Convert.ToBase64String(((ByteBuffer)buffer).Data);
        }

        public static string EncodeToHexString(IBuffer buffer)
        {
            return Convert.ToHexString(((ByteBuffer)buffer).Data).ToLowerInvariant();
        }

        public static IBuffer GenerateRandom(uint length)
        {
            return new ByteBuffer(RandomNumberGenerator.GetBytes((int)length));
        }

        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = (byte[])((ByteBuffer)buffer).Data.Clone();
        }

        public static IBuffer CreateFromByteArray(byte[] value)
        {
            return new ByteBuffer((byte[])value.Clone());
        }
    }
}

namespace Windows.Security.Cryptography.Core
{
    public class HashAlgorithmProvider
    {
        public static HashAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            // Only SHA1 opens here; the WinRT provider also opens other names such as MD5 and
            // SHA256.
            if (!string.Equals(algorithm, "SHA1", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Unsupported algorithm", nameof(algorithm));
            return new HashAlgorithmProvider();
        }

        public IBuffer HashData(IBuffer data)
        {
            return new ByteBuffer(SHA1.HashData(((ByteBuffer)data).Data));
        }
    }
}

namespace Windows.Security.ExchangeActiveSyncProvisioning
{
    public class EasClientDeviceInformation
    {
        /// <summary>
        /// The OS architecture, such as X64, fills this in, where WinRT gives the maker's name.
        /// </summary>
        public string SystemManufacturer { get { return RuntimeInformation.OSArchitecture.ToString(); } }

        public string SystemProductName { get { return Environment.MachineName; } }

        public string SystemSku { get { return string.Empty; } }

        /// <summary>
        /// The .NET platform name, such as Win32NT, is given here rather than the WinRT value.
        /// </summary>
        public string OperatingSystem { get { return Environment.OSVersion.Platform.ToString(); } }
    }
}
