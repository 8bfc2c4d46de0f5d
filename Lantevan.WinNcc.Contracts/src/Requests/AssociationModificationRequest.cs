/*
 * Marks a batch of AssociationModificationQuery items for data-contract serialization and adds no
 * members beyond BatchRequest.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class AssociationModificationRequest : BatchRequest<AssociationModificationQuery>
    {
    }
}
