/*
 * A message contract returned after a license check. The body carries the license XML, conversion
 * type, version, main-license flag and error message in the order set by MessageBodyMember, and
 * the request and session identifiers travel as required headers. LicenseInfo is not a message
 * member: it converts LicenseContent to and from an object through the current serializer on each
 * access.
 */
using System;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
    [MessageContract]
    public class LicenseInfoAfterCheck
    {
        [MessageBodyMember(Order = 2)]
        public LicenseConversionType ConversionType { get; set; }

        [MessageBodyMember(Order = 5)]
        public string ErrorMessage { get; set; }

        [MessageBodyMember(Order = 4)]
        public bool IsMainLicense { get; set; }

        /// <summary>
        /// Сами данные лицензии в формате XML. В случае отсутствия лицензии, значением будет пустая строка.
        /// См. также свойство <see cref="LicenseInfo"/>.
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public string LicenseContent { get; set; }

        /// <summary>
        /// Возвращает содержимое лицензии как объект класса <see cref="LicenseInfo"/>.
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            get
            {
                LicenseSerializer serializer = LicenseSerializer.GetActualSerializer();
                // Each read parses the XML anew, so edits to the returned object reach
                // LicenseContent only when it is assigned back.
                return serializer.FromXml(null, LicenseContent, null);
            }
            set
            {
                LicenseSerializer serializer = LicenseSerializer.GetActualSerializer();
                LicenseContent = serializer.ToXml(value);
            }
        }

        [MessageBodyMember(Order = 3)]
        public LicenseVersion LicenseVersion { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }
}
