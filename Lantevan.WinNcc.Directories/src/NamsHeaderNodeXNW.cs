using System;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Заголовок файла NAMS.XNW, содержит информацию о количестве каналов и версиях формата.
    /// </summary>
    public struct NamsHeaderNodeXNW
    {
        /// <summary>
        /// Количество строк в файле NAMS.XNW (количество каналов).
        /// </summary>
        public short NetChannelsCount;

        /// <summary>
        /// The same dictionary encoding is used for the signature text as for the rest of the file.
        /// </summary>
        private static readonly System.Text.Encoding Encoding = EncodingHelper.GetDictionaryEncoding();

        private readonly int fileVersion;
        private readonly byte[] reserve;

        /// <summary>
        /// Версия NAMS.
        /// </summary>
        private readonly int nccVersion;

        /// <summary>
        /// Версия формата файла NAMS.XNW.
        /// </summary>
        private readonly int xnwFileVersion;

        /// <summary>
        /// Создает экземпляр структуры заголовка файла NAMS.XNW.
        /// </summary>
        /// <param name="node">Узел для которого генерируется файл.</param>
        public NamsHeaderNodeXNW(NetworkNode node)
        {
            reserve = new byte[12];
            nccVersion = 0x00010002;
            xnwFileVersion = 1;
            fileVersion = 0;
            NetChannelsCount = 0;
        }

        /// <summary>
        /// Возвращает представление структуры заголовка файла NAMS.XNW в байтовом массиве.
        /// </summary>
        /// <returns>Массив байт, содержит заголовок файла.</returns>
        public byte[] GetBuffer()
        {
            var buffer = new byte[34];

            var namsBytes = Encoding.GetBytes("NAMS.XNW");

            // Copying exactly 8 bytes assumes the encoding gives one byte per signature character.
            Array.Copy(namsBytes, buffer, 8);
            Array.Copy(BitConverter.GetBytes(nccVersion), 0, buffer, 8, 4);
            Array.Copy(BitConverter.GetBytes(xnwFileVersion), 0, buffer, 12, 4);
            Array.Copy(BitConverter.GetBytes(fileVersion), 0, buffer, 16, 4);
            Array.Copy(reserve, 0, buffer, 20, 12);
            Array.Copy(BitConverter.GetBytes(NetChannelsCount), 0, buffer, 32, 2);

            return buffer;
        }
    }
}
