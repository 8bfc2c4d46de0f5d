namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.LZH;

    /// <summary>
    /// Загрузка конверта из файла
    /// </summary>
    public abstract partial class EnvelopeParserBase<T, TView>
    {
        /// <summary>
        /// Загружает конверт из потока файла
        /// </summary>
        /// <param name="stream">поток файла</param>
        /// <param name="name">имя файла</param>
        /// <returns>конверт; null, если файл - не конверт</returns>
        private T LoadContent(Stream stream, string name)
        {
            // Конверт начинается с дескриптора ITCS
            var signature = new byte[InitialHeader.ITCS.Length];
            if (stream.Read(signature, 0, signature.Length) != signature.Length
                || Encoding.ASCII.GetString(signature) != InitialHeader.ITCS)
            {
                this.LogParseInfo(string.Format(this.LoadContentErrorTemplate, name));
                return null;
            }

            stream.Position = 0;
            var envelope = (T)Activator.CreateInstance(typeof(T), stream, name);

            // Размер конверта по его заголовкам должен совпасть с размером файла: иначе файл обрезан или испорчен
            if (envelope.Size != stream.Length)
            {
                throw new InvalidDataException(string.Format(this.LoadContentErrorTemplate, name));
            }

            // Архивы в теле конверта должны читаться: иначе конверт битый
            foreach (var file in (envelope.Body as EnvelopeBody)?.BodyFiles ?? Enumerable.Empty<FileBody>())
            {
                var fileName = ControlEnvelopeView.GetFileName(file);
                if (Path.GetExtension(fileName).Equals(".lzh", StringComparison.OrdinalIgnoreCase))
                {
                    this.LogParseInfo($"{name}: {fileName}: {string.Join(", ", LzhArchive.GetFileNames(file[FileBody.Body]))}");
                }
            }

            return envelope;
        }
    }
}
