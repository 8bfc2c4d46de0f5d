/*
 * Maps links between two network nodes to and from NetworkNodesLinkDto. Creation resolves both
 * ends by Id, builds the link with no technical reasons and adds it to the repository. Updates
 * change only LinkStatus on top of the base fill. Reading out flattens data from both nodes and
 * their networks onto the DTO.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(NetworkNodesLinkDto), typeof(NetworkNodesLink))]
    public class NetworkNodesLinkTranslator : BaseTranslator2<NetworkNodesLink, NetworkNodesLinkDto>
    {
        public NetworkNodesLinkTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override NetworkNodesLink CreateNewEntity(NetworkNodesLinkDto dto)
        {
            var firstNetworkNode = Repository.GetById<NetworkNode>(dto.NetworkNodeId);
            var secondNetworkNode = Repository.GetById<NetworkNode>(dto.LinkedNetworkNodeId);
            // Technical reasons start as None whatever the DTO holds.
            var entity = new NetworkNodesLink(dto.LinkStatus, firstNetworkNode, secondNetworkNode, TechnicalLinkReasons.None);
            Repository.Add(entity);
            return entity;
        }

        protected override void FillDataFromDtoToEntity(NetworkNodesLinkDto dto, NetworkNodesLink entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // Only LinkStatus changes on update; the two node ends set at creation stay as they
            // are.
            entity.LinkStatus = dto.LinkStatus;
        }

        protected override void FillDataFromEntityToDto(NetworkNodesLink entity, NetworkNodesLinkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.LinkStatus = entity.LinkStatus;
            dto.NetworkNodeId = entity.FirstNetworkNode.Id;
            dto.LinkedNetworkNodeId = entity.SecondNetworkNode.Id;
            dto.UpdateDateTime = entity.UpdateDateTime;
            dto.TechnicalLinkReasons = entity.TechnicalLinkReasons;
            // NetworkId comes from the first node's network, while every Linked field describes
            // the second node, so the DTO is read from the first node's side.
            dto.NetworkId = entity.FirstNetworkNode.Network.Id;
            dto.LinkedNetworkId = entity.SecondNetworkNode.Network.Id;
            dto.LinkedInnerNetworkIdentifier = entity.SecondNetworkNode.InnerNetworkIdentifier;
            dto.LinkedNetworkNodeDescription = entity.SecondNetworkNode.Description;
            dto.LinkedNodeType = entity.SecondNetworkNode.GetNetworkNodeType();
            dto.LinkedNetworkNodeName = entity.SecondNetworkNode.Name;
        }
    }
}
