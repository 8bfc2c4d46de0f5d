namespace Lantevan.WinNcc.Edm
{
    using System.Diagnostics.CodeAnalysis;
    using global::Lantevan.WinNcc.Edm.EventDataManagement;

    /// <summary>
    /// Файл ЭЦП для КСА
    /// </summary>
    public class KcaCertificateFile : EntityKeyObject, INccEntity2
    {
        /// <summary>
        /// Тип файла
        /// </summary>
        private int fileType;

        /// <summary>
        /// Конструктор файла с параметрами
        /// </summary>
        /// <param name="certificateFileType">Тип файла ЭЦП</param>
        public KcaCertificateFile(CertificateFileType certificateFileType)
            : this()
        {
            // Unlike CertificateFile, no check on zero is made, so any enum value, including 0, is
            // stored.
            this.FileType = certificateFileType;
        }

        /// <summary>
        /// Конструктор по умолчанию для ORM
        /// </summary>
        protected KcaCertificateFile()
        {
            // Also runs during ORM materialisation, so EntityStateEntry is never null after
            // construction.
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Содержимое файла
        /// </summary>
        public virtual byte[] Content { get; set; }

        /// <summary>
        /// Имя файла
        /// </summary>
        public virtual string FileName { get; set; }

        /// <summary>
        /// Тип файла
        /// </summary>
        public virtual CertificateFileType FileType
        {
            get
            {
                return (CertificateFileType)this.fileType;
            }

            protected set
            {
                this.fileType = (int)value;
            }
        }

        /// <summary>
        /// Контрольная доменная подпись объекта
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual byte[] ChangeStamp { get; protected set; }

        /// <summary>
        /// Состояние записи об объекте
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
    }
}
