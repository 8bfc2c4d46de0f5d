/*
 * Reads a variant file whose last four bytes are an imito value over the bytes before them.
 * IsValid splits the file with GetImito and GetVariantContent, recomputes the value with
 * HashProvider.CalculateImito and compares the two. ParseVariant reads the file as key-value
 * records.
 */
namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    public static class VariantHelper
    {
        private static readonly Encoding internetworkInfoEncoding = EncodingHelper.GetInternetworkInfoEncoding();
        private const byte ImitoLength = 4;

        /// <summary>
        /// Input shorter than four bytes makes the split helpers throw.
        /// </summary>
        public static bool IsValid(byte[] fileContent)
        {
            var expectedImito = GetImito(fileContent);
            var content = GetVariantContent(fileContent);

            var imito = HashProvider.CalculateImito(content, (uint)content.Length);

            return expectedImito.SequenceEqual(imito);
        }

        public static Dictionary<string, char> ParseVariant(byte[] fileContent)
        {
            var result = new Dictionary<string, char>();

            using (var stream = new MemoryStream(fileContent))
            {
                stream.Position = 0;

                var buffer = new byte[10];
                int bytesRead;

                // Each full 10-byte record maps bytes 0 to 7, decoded with the internetwork
                // encoding, to byte 9 as a char, and byte 8 is skipped. A 24-byte file yields two
                // records, and its last four bytes come back as a short read that is dropped. A
                // repeated key makes Add throw.
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (bytesRead == 10)
                    {
                        var key = internetworkInfoEncoding.GetString(buffer, 0, 8);
                        var value = buffer[9];
                        result.Add(key, (char)value);
                    }
                }
            }

            return result;
        }

        private static byte[] GetImito(byte[] fileContent)
        {
            var imito = new byte[ImitoLength];
            Array.Copy(fileContent, fileContent.Length - ImitoLength, imito, 0, ImitoLength);

            return imito;
        }

        private static byte[] GetVariantContent(byte[] fileContent)
        {
            var result = new byte[fileContent.Length - ImitoLength];
            Array.Copy(fileContent, 0, result, 0, fileContent.Length - ImitoLength);

            return result;
        }
    }
}
