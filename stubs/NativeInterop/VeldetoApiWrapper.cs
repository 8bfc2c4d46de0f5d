// Stand-in for VeldetoApiWrapper of the maker's Lantevan.WinNcc.NativeInterop assembly, a wrapper over a native
// crypto library that can't be had here. The imito (message authentication code) is computed for real from the
// input as a keyed hash (HMAC-SHA256 under the stand-in's own key), so equal data gives equal imito and any
// change of data gives another; it is not the native library's algorithm, so values differ from its values.
namespace Lantevan.WinNcc.NativeInterop
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class VeldetoApiWrapper
    {
        private const int ImitoLength = 4;

        private static readonly byte[] Key = Encoding.ASCII.GetBytes("Lantevan.WinNcc.NativeInterop stand-in imito key");

        private static readonly byte[] KeyV3 = Encoding.ASCII.GetBytes("Lantevan.WinNcc.NativeInterop stand-in imito key V3");

        /// <summary>
        /// Вычислить имито первых <paramref name="length"/> байт данных.
        /// </summary>
        public static void CalculateMemoryImito(byte[] data, uint length, ref byte[] imito)
        {
            imito = Mac(Key, data, length, ImitoLength);
        }

        /// <summary>
        /// Вычислить имито по механизму защиты КИ версии 3.
        /// </summary>
        public static void CalculateMemoryImitoV3(byte[] data, uint length, ref byte[] imito)
        {
            imito = Mac(KeyV3, data, length, ImitoLength);
        }

        /// <summary>
        /// Продолжить цепочку имитовставки блоком данных: буфер содержит имито предыдущих блоков и получает новое.
        /// </summary>
        public static void CSPComputeImitoForDataBlock(byte[] data, uint length, ref byte[] imitoBuffer)
        {
            var chained = new byte[imitoBuffer.Length + length];
            Buffer.BlockCopy(imitoBuffer, 0, chained, 0, imitoBuffer.Length);
            Buffer.BlockCopy(data, 0, chained, imitoBuffer.Length, (int)length);
            var mac = Mac(Key, chained, (uint)chained.Length, imitoBuffer.Length);
            Buffer.BlockCopy(mac, 0, imitoBuffer, 0, mac.Length);
        }

        private static byte[] Mac(byte[] key, byte[] data, uint length, int macLength)
        {
            using (var hmac = new HMACSHA256(key))
            {
                var hash = hmac.ComputeHash(data, 0, (int)Math.Min(length, (uint)data.Length));
                var mac = new byte[Math.Min(macLength, hash.Length)];
                Buffer.BlockCopy(hash, 0, mac, 0, mac.Length);
                return mac;
            }
        }
    }
}
