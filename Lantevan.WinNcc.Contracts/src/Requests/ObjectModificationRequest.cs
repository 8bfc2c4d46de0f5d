/*
 * A batch request whose items are ObjectModificationQuery objects. It is serialized as a data
 * contract and has no members of its own.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class ObjectModificationRequest : BatchRequest<QueryObjects.ObjectModificationQuery>
    {
    }

}
