/*
 * Translates links that join two network groups. Creating one loads both groups by id, builds the
 * link from those entities and registers it in the repository, while reading copies the two group
 * ids back in the same first and second order.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate;

    [Translator(typeof(NetworkGroupsLinkDto), typeof(NetworkGroupsLink))]
    public class NetworkGroupsLinkTranslator : BaseTranslator2<NetworkGroupsLink, NetworkGroupsLinkDto>
    {
        public NetworkGroupsLinkTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override NetworkGroupsLink CreateNewEntity(NetworkGroupsLinkDto dto)
        {
            var firstGroup = this.Repository.GetById<NetworkGroup>(dto.FirstNetworkGroupId);
            var secondGroup = this.Repository.GetById<NetworkGroup>(dto.SecondNetworkGroupId);
            // Both groups are fetched first because this constructor takes entities rather than
            // ids, unlike the group-node link.
            var groupsLink = new NetworkGroupsLink(firstGroup, secondGroup);
            this.Repository.Add(groupsLink);
            return groupsLink;
        }

        protected override void FillDataFromEntityToDto(NetworkGroupsLink entity, NetworkGroupsLinkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.FirstNetworkGroupId = entity.NetworkGroup1ID;
            dto.SecondNetworkGroupId = entity.NetworkGroup2ID;
        }
    }
}
