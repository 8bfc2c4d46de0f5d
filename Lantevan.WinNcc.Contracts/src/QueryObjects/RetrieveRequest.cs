using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Запрос на получение объектов по запросу <see cref="QueryObject"/>.
    /// </summary>
    [DataContract(Namespace = Constants.ServiceNamespace)]
    public class RetrieveRequest
    {
        public RetrieveRequest(QueryObject query)
        {
            Query = query;
        }

        [DataMember]
        public QueryObject Query { get; set; }
    }
}
