/*
 * Carries a single import id for a rejection request. The constructor copies the value into
 * ImportId, which has a public setter.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class ImportRejectionRequest : BaseRequest
    {
        public ImportRejectionRequest(int importId)
        {
            ImportId = importId;
        }

        [DataMember]
        public int ImportId { get; set; }

    }
}
