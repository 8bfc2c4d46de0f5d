using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Объект запроса, содержащий список доверенных номеров сетей.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CheckConflictsRequest : BaseRequest
    {
        /// <summary>
        /// Конструктор запроса.
        /// </summary>
        public CheckConflictsRequest()
        {
            // Starts empty so the request can be sent without trusted numbers. ConflictsToExclude
            // is left null unless it is set.
            TrustedNetworkNumbers = new List<int>();
        }

        /// <summary>
        /// Конфликты, которые следует исключить из результатов проверки.
        /// </summary>
        [DataMember]
        public IEnumerable<ConflictTypeNumber> ConflictsToExclude { get; set; }

        /// <summary>
        /// Список идентификаторов доверенных сетей.
        /// </summary>
        [DataMember]
        public List<int> TrustedNetworkNumbers { get; set; }
    }
}
