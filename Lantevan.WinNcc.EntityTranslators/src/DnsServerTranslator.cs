/*
 * Maps a DnsAddress entity into a DnsWinsServerDto in one direction only, flattening fields from
 * the address's network node, that node's network and its optional DNS segment into the DTO. Both
 * overrides that would create or fill a DnsAddress from a DTO throw InvalidOperationException, so
 * translating a DTO back through this class fails.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using System;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate;

    [Translator(typeof(DnsWinsServerDto), typeof(DnsAddress))]
    public class DnsServerTranslator : BaseTranslator2<DnsAddress, DnsWinsServerDto>
    {
        public DnsServerTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override DnsAddress CreateNewEntity(DnsWinsServerDto dto)
        {
            throw new InvalidOperationException();
        }

        protected override void FillDataFromDtoToEntity(DnsWinsServerDto dto, DnsAddress entity)
        {
            throw new InvalidOperationException();
        }

        protected override void FillDataFromEntityToDto(DnsAddress entity, DnsWinsServerDto dto)
        {
            // Base fields are copied first, and the lines below then need NetworkNode and its
            // Network to be non-null.
            base.FillDataFromEntityToDto(entity, dto);
            dto.NetworkId = entity.NetworkNode.NetworkId;
            dto.NetworkNodeId = entity.NetworkNode.Id;
            dto.Name = entity.NetworkNode.Name;
            dto.NetworkName = entity.NetworkNode.Network.Name;
            dto.NetworkNodeInnerId = entity.NetworkNode.InnerNetworkIdentifier;
            dto.NetworkNumber = entity.NetworkNode.NetworkNumber;
            dto.Type = DomainModelMapper2.GetDomainModel(entity.NetworkNode.GetRealType());
            dto.Address = entity.IpAddress;
            // A missing DnsSegment leaves both the segment id and the segment name null.
            dto.DnsSegmentId = entity.DnsSegment != null ? entity.DnsSegment.Id : null;
            dto.DnsSegmentName = entity.DnsSegment != null ? entity.DnsSegment.Name : null;

            dto.ChangeStamp = entity.ChangeStamp;
        }
    }
}
