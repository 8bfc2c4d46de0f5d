namespace Lantevan.WinNcc.FileWatcher.Analyzers
{
    using System.Linq;
    using System.Text;

    using Lantevan.WinNcc.Envelopes;

    /// <summary>
    /// Класс анализатор вложений в конвертах 
    /// </summary>
    public class FilesInsideEnvelopeAnalyzer
    {
        /// <summary>
        /// Context envelope
        /// </summary>
        private readonly ControlEnvelope controlEnvelope;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesInsideEnvelopeAnalyzer"/> class.
        /// </summary>
        /// <param name="controlEnvelope"> контрольный конверт</param>
        public FilesInsideEnvelopeAnalyzer(ControlEnvelope controlEnvelope)
        {
            this.controlEnvelope = controlEnvelope;
        }

        /// <summary>
        /// Анализ содержимого контрольного конверта
        /// </summary>
        /// <returns>true если контрольный конверт может быть использован</returns>
        public bool Analyze()
        {
            // Only the Body typed as EnvelopeBody is read here, and its BodyFiles sequence may be
            // enumerated twice below.
            var bodyFiles = (this.controlEnvelope.Body as EnvelopeBody).BodyFiles;
            // An envelope with exactly one attached file is usable only if that file is an .lzh
            // archive; with zero or several attachments the check passes.
            if (bodyFiles.Count() == 1)
            {
                var bodyFile = bodyFiles.Single();
                var headerBase = (HeaderBase)bodyFile;
                // The attachment name is stored as bytes and decoded with code page 866 before its
                // extension is taken.
                string fileName = Encoding.GetEncoding(866).GetString(headerBase[FileBody.FileName]);
                // The extension comparison ignores case, so ".LZH" and ".lzh" are both accepted.
                return System.IO.Path.GetExtension(fileName).Equals(".lzh", System.StringComparison.InvariantCultureIgnoreCase);
            }

            return true;
        }
    }
}
