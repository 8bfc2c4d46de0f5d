namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Exceptions;
    using global::Lantevan.WinNcc.Edm.EventDataManagement;

    using Properties;

    /// <summary>
    /// Файл ЭЦП
    /// </summary>
    public class CertificateFile : DomainObject<CertificateFile>, INccEntity2
    {
        /// <summary>
        /// Идентификатор Типа файла сертификата
        /// </summary>
        private int fileTypeId;

        /// <summary>
        /// Конструктор файла с параметрами
        /// </summary>
        /// <param name="fileType">Тип файла</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="content">Содержимое файла</param>
        /// <param name="network">Сеть связи</param>
        public CertificateFile(CertificateFileType fileType, string fileName, byte[] content, Network network)
            : this()
        {
            // All three references are required; a zero-length content array or empty name still
            // passes.
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (network == null)
            {
                throw new ArgumentNullException("network");
            }

            // The FileType setter rejects 0 with BusinessRuleException.
            this.FileType = fileType;
            this.FileName = fileName;
            this.Content = content;
            this.Network = network;
        }

        /// <summary>
        /// Конструктор по умолчанию для ORM
        /// </summary>
        protected CertificateFile()
        {
            // Runs for both constructors, including ORM materialisation, so EntityStateEntry is
            // never null after construction.
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Сеть связи
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual Network Network { get; protected set; }

        /// <summary>
        /// Содержимое файла
        /// </summary>
        public virtual byte[] Content { get; protected set; }

        /// <summary>
        /// Имя файла
        /// </summary>
        public virtual string FileName { get; protected set; }

        /// <summary>
        /// Тип файла
        /// </summary>
        public virtual CertificateFileType FileType
        {
            get
            {
                // The value is kept as a plain int field, the one CertificateFileMap maps by name
                // as "fileTypeId".
                return (CertificateFileType)this.fileTypeId;
            }

            protected set
            {
                // Zero is treated as no type and refused.
                if (value == 0)
                {
                    throw new BusinessRuleException(Resources.InvalidFileType + value);
                }

                // Renaming this field breaks the field-access mapping in CertificateFileMap.
                this.fileTypeId = (int)value;
            }
        }

        #region Implementation of INccEntity2

        /// <summary>
        /// Состояние записи об объекте
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        #endregion
    }
}
