namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    using System;
    using Lantevan.WinNcc.Contracts.License.Sections;

    /// <summary>
    /// Сведения о прикладной задаче узла для отчета о структуре сети.
    /// </summary>
    public class AppliedTaskInfo
    {
        /// <summary>
        /// Код прикладной задачи.
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// Название прикладной задачи.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Дата активации лицензии.
        /// </summary>
        public DateTime? ActivationDate { get; set; }

        /// <summary>
        /// Дата окончания лицензии.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }

        /// <summary>
        /// Максимальная версия.
        /// </summary>
        public string MaxVersion { get; set; }

        /// <summary>
        /// Идентификатор объекта лицензии.
        /// </summary>
        public string LicenseObjectId { get; set; }

        /// <summary>
        /// Возвращает атрибуты прикладной задачи для лицензии.
        /// </summary>
        public LicenseObjectAttributes GetLicenseObjectAttributes()
        {
            return new LicenseObjectAttributes { ActivationDate = ActivationDate, ExpirationDate = ExpirationDate, MaxVersion = MaxVersion, LicenseObjectId = LicenseObjectId };
        }
    }
}
