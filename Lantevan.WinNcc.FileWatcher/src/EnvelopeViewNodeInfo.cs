namespace Lantevan.WinNcc.FileWatcher
{
    using Lantevan.WinNcc.Contracts;

    /// <summary>
    /// Сведения об узле (отправителе или получателе) из заголовков конверта
    /// </summary>
    public class EnvelopeViewNodeInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeViewNodeInfo"/> class.
        /// </summary>
        /// <param name="appliedTask">номер прикладной задачи</param>
        /// <param name="networkAddress">сетевой адрес узла</param>
        public EnvelopeViewNodeInfo(AppliedTaskNumber appliedTask, long networkAddress)
        {
            this.AppliedTask = appliedTask;
            this.NetworkAddress = networkAddress;
        }

        /// <summary>
        /// Gets номер прикладной задачи
        /// </summary>
        public AppliedTaskNumber AppliedTask { get; private set; }

        /// <summary>
        /// Gets сетевой адрес узла (NNNNCCCCWWWW)
        /// </summary>
        public long NetworkAddress { get; private set; }

        /// <summary>
        /// Gets номер сети: старшие четыре из двенадцати шестнадцатеричных цифр адреса
        /// </summary>
        public int NetworkNumber
        {
            get { return (int)((this.NetworkAddress >> 32) & 0xFFFF); }
        }
    }
}
