namespace Lantevan.WinNcc.FileWatcher
{
    using System;

    /// <summary>
    ///  Парсинг файла завершен
    /// </summary>
    public class FileParsingCompleteEventArgs : EventArgs
    {
        /// <summary>
        ///  Initializes a new instance of the <see cref="FileParsingCompleteEventArgs"/> class.
        /// </summary>
        /// <param name="fileName"> Имя парсируемого файла</param>
        /// <param name="result"> Парсинг файла завершен</param>
        /// <param name="envelopeFileName">исходный файл</param>
        public FileParsingCompleteEventArgs(string fileName, ParseFileResult result, string envelopeFileName)
        {
            // The same path is passed for both the file name and the envelope file name when the
            // watcher raises the event.
            this.FileName = fileName;
            this.Result = result;
            this.EnvelopeFileName = envelopeFileName;
        }

        /// <summary>
        /// Gets полное имя файла конверта
        /// </summary>
        public string EnvelopeFileName { get; private set; }

        /// <summary>
        /// Gets файл, для которого создавалось событие
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets ParseFileResult.
        /// </summary>
        public ParseFileResult Result { get; private set; }
    }
}
