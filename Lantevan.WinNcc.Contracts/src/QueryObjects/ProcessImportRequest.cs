namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Properties;
    using Lantevan.WinNcc.Contracts.Requests;

    /// <summary>
    /// Класс запроса выполнения отложенной загрузки из конфигурационного файла в БД. 
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ProcessImportRequest : BaseRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessImportRequest"/> class.
        /// </summary>
        /// <param name="networkNumbers">Коллекция номеров обрабатываемых сетей.</param>
        /// <param name="loadType">Вид загрузки.</param>
        /// <param name="autoProcessing">признак автоматической обработки.</param>
        /// <param name="autoAcceptLinks">Признак автоматического подтверждения связей.</param>
        /// <exception cref="ArgumentException">В случае, когда количество элементов NetworkNumbers равно нулю.</exception>
        /// <exception cref="ArgumentException">
        /// В случае, когда размерность NetworkNumbers больше 1 и автоматическая обработка отключена.
        /// </exception>
        public ProcessImportRequest(IEnumerable<int> networkNumbers, LoadType loadType, bool autoProcessing = false, bool autoAcceptLinks = false)
        {
            // The sequence is enumerated up to three times (Any, Count, the List copy), so a lazy
            // or one-shot sequence may yield different items each time.
            if (networkNumbers == null || !networkNumbers.Any())
            {
                throw new ArgumentException(Resources.NetworkNumberListCannotBeEmpty);
            }

            // Manual processing is limited to exactly one network; several networks are accepted
            // only together with autoProcessing.
            if (networkNumbers.Count() > 1 && !autoProcessing)
            {
                throw new ArgumentException(Resources.OnlyOneNetworkCanBeHandledManually);
            }

            // Copying into a new List detaches the request from the caller's collection, but the
            // public setter still lets NetworkNumbers be replaced later without these checks.
            this.NetworkNumbers = new List<int>(networkNumbers);
            this.LoadType = loadType;
            this.AutoProcessing = autoProcessing;
            this.AutoAcceptLinks = autoAcceptLinks;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessImportRequest"/> class.
        /// </summary>
        /// <param name="networkNumber">Номер обрабатываемой сетей.</param>
        /// <param name="loadType">Вид загрузки.</param>
        public ProcessImportRequest(int networkNumber, LoadType loadType)
            : this(new[] { networkNumber }, loadType, false, false)
        {                     
        }

        /// <summary>
        /// Gets or sets a value indicating whether признак автоматического подтверждения связей.
        /// </summary>
        [DataMember]
        public bool AutoAcceptLinks { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether признак автоматической обработки.
        /// </summary>
        [DataMember]
        public bool AutoProcessing { get; set; }

        /// <summary>
        /// Gets or sets вид загрузки.
        /// </summary>
        [DataMember]
        public LoadType LoadType { get; set; }

        /// <summary>
        /// Gets or sets коллекция номеров обрабатываемых сетей.
        /// </summary>
        [DataMember]
        public List<int> NetworkNumbers { get; set; }

        /// <summary>
        /// Возвращает строковое представление запроса.
        /// </summary>
        /// <returns>Строковое представление запроса.</returns>
        public override string ToString()
        {
            // A null NetworkNumbers renders as an empty slot; AutoProcessing is not included in
            // the text. For networks 3 and 7 with LoadType X the result reads "NetworkNumber :
            // 3,7,LoadType : X,AutoAcceptLinks=False".
            var networkNumbers = this.NetworkNumbers != null ? string.Join(",", this.NetworkNumbers) : null;
            return string.Format(CultureInfo.InvariantCulture, "NetworkNumber : {0},LoadType : {1},AutoAcceptLinks={2}", networkNumbers, this.LoadType, this.AutoAcceptLinks);
        }
    }
}
