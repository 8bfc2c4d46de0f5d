/*
 * Translates links between a network group and a network node, which carry only the two ids. A new
 * link is built straight from the DTO's ids and registered in the repository, and reading a link
 * copies the same two ids back into the DTO.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate;

    [Translator(typeof(NetworkGroupNodeLinkDto), typeof(NetworkGroupNodeLink))]
    public class NetworkGroupNodeLinkTranslator : BaseTranslator2<NetworkGroupNodeLink, NetworkGroupNodeLinkDto>   
    {
        public NetworkGroupNodeLinkTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override NetworkGroupNodeLink CreateNewEntity(NetworkGroupNodeLinkDto dto)
        {
            var groupNodeLink = new NetworkGroupNodeLink(dto.NetworkGroupId, dto.NetworkNodeId);
            // Registering the link before returning hands the caller an entity the repository
            // already tracks.
            this.Repository.Add(groupNodeLink);
            return groupNodeLink;
        }

        protected override void FillDataFromEntityToDto(NetworkGroupNodeLink entity, NetworkGroupNodeLinkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);                            
            dto.NetworkGroupId = entity.NetworkGroupID;
            dto.NetworkNodeId = entity.NetworkNodeID;
        }
    }
}
