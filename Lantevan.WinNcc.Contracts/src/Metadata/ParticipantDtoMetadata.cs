/*
 * Metadata subtype whose value is an array of participant DTOs, registered in BaseMetadata's known
 * types.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ParticipantDtoMetadata : GenericMetadata<ParticipantDto[]>
    {
        public ParticipantDtoMetadata()
        { 
        }
    }
}
