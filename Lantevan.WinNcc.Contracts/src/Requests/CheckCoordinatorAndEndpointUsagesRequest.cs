using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос с узлами для поиска конечных точек и координаторов для исключения.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CheckCoordinatorAndEndpointUsagesRequest: BaseRequest
    {
        /// <summary>
        /// Конструктор запроса.
        /// </summary>
        /// <param name="nodeIds">Идентификаторы узлов для проверки.</param>
        public CheckCoordinatorAndEndpointUsagesRequest(IEnumerable<int> nodeIds)
        {
            // ToList takes a snapshot of the IDs and throws if nodeIds is null; the private setter
            // keeps the list object fixed after construction.
            NodeIds = nodeIds.ToList();
        }

        /// <summary>
        /// Идентификаторы узлов для проверки.
        /// </summary>
        [DataMember]
        public IList<int> NodeIds { get; private set; }

        public override string ToString()
        {
            // For example, IDs 3, 7 and 12 give "3;7;12", and an empty list gives an empty string.
            return string.Join(";", NodeIds);
        }
    }
}
