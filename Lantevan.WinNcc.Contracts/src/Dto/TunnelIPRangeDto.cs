/*
 * Carries a tunnel IP address range, or a single address, as a data contract. The string
 * constructor rejects blank input and a right bound below the left one, and only then parses both
 * strings. The parameterless constructor is the one Unity uses, and it leaves both addresses null.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Properties;
using Unity;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.TunnelIPRange)]
    [DtoValidationOptions(DomainModel.TunnelIPRange)]
    public class TunnelIPRangeDto : BaseDto
    {
        public TunnelIPRangeDto(string ipLeft, string ipRight)
        {
            if (string.IsNullOrWhiteSpace(ipLeft) || string.IsNullOrWhiteSpace(ipRight))
            {
                throw new ArgumentException("Both ips must be specified");
            }

            // Ordering is checked on the raw strings; parsing happens only after this check
            // passes, and IPAddress.Parse throws FormatException for text that is not an address.
            if (IPAddressHelper.IsLess(ipRight, ipLeft))
            {
                throw new ArgumentException(Resources.LowerBoundCannotBeLessThanRightBound);
            }

            IPLeft = IPAddress.Parse(ipLeft);
            IPRight = IPAddress.Parse(ipRight);
        }

        [InjectionConstructor]
        public TunnelIPRangeDto()
        {
            
        }
        [DataMember]
        public IPAddress IPLeft { get; set; }

        [DataMember]
        public IPAddress IPRight { get; set; }

        public bool IsSingleIPAddress
        {
            get { return IPRight == null || IPLeft.Equals(IPRight); }
        }
    }
}
