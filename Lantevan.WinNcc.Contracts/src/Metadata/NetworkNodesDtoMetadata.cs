/*
 * Metadata subtype whose value is an array of network node DTOs, registered in BaseMetadata's
 * known types.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class NetworkNodesDtoMetadata : GenericMetadata<NetworkNodeDto[]>
    {
        public NetworkNodesDtoMetadata()
        { 
        }
    }
}
