using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Описание ошибки, найденной при проверке импорта доверенной сети.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ImportErrorDescription
    {
        public ImportErrorDescription(ImportErrorType errorType)
            : this(errorType, DomainModel.None)
        {
        }

        public ImportErrorDescription(ImportErrorType errorType, DomainModel objectType)
        {
            ErrorType = errorType;
            ObjectType = objectType;
        }

        /// <summary>
        /// Тип ошибки.
        /// </summary>
        [DataMember]
        public ImportErrorType ErrorType { get; set; }

        /// <summary>
        /// Данные объекта: имя свойства и значение из импорт-файла.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> ObjectData { get; set; }

        /// <summary>
        /// Тип объекта, к которому относится ошибка.
        /// </summary>
        [DataMember]
        public DomainModel ObjectType { get; set; }
    }
}
