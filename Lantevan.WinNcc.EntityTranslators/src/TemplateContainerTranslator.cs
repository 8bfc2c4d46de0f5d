/*
 * Translates between TemplateContainer domain entities and TemplateContainerDto objects in both
 * directions. It copies node type, name, description, an XML-serialized template and the linked
 * DNS and WINS server addresses. The protected overrides hook into BaseTranslator2:
 * CreateNewEntity builds and saves a new entity, FillDataFromDtoToEntity updates an existing one,
 * and FillDataFromEntityToDto fills a DTO. The public methods ending in 2 repeat these mappings,
 * but they resolve servers by the DTO Id and append to the DTO server lists instead of replacing
 * them. In every direction a null TemplateContent becomes an empty template of node type Any.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор объекта <see cref="TemplateContainer"/>.
    /// </summary>
    [Translator(typeof(TemplateContainerDto), typeof(TemplateContainer))]
    public class TemplateContainerTranslator : BaseTranslator2<TemplateContainer, TemplateContainerDto>
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="TemplateContainerTranslator"/>.
        /// </summary>
        public TemplateContainerTranslator(
            IEntityRepository repository,
            ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        #region Public methods

        /// <summary>
        /// Заполняет данными DTO объект domain-модели.
        /// </summary>
        public void FillDataFromDtoToEntity2(TemplateContainerDto dto, TemplateContainer entity)
        {
            // Copies the fields handled by BaseTranslator2 before the container-specific ones are
            // set.
            base.FillDataFromDtoToEntity(dto, entity);

            // Only CreateAndUpdate requests get an explicit call to mark the state entry as
            // modified; other action types leave the entry as the base fill left it.
            if (dto.ActionType == ActionType.CreateAndUpdate)
            {
                entity.EntityStateEntry.MarkAsModified(false);
            }
            entity.NodeType = dto.NodeType;
            // SetName receives the NeedsCopy flag and the repository along with the name, so the
            // name is not assigned as a plain property.
            entity.SetName(dto.Name, dto.NeedsCopy, Repository);
            entity.Description = dto.Description;
            // A null TemplateContent yields a new Template of node type Any; otherwise the XML is
            // deserialized into the template.
            entity.SetTemplate(
                dto.TemplateContent == null
                    ? new Contracts.Templates.Template(Contracts.Enumerations.TemplateNodeType.Any)
                    : TemplateSerializer.FromXml(dto.TemplateContent));

            // Servers are loaded by the Id of each DTO entry and passed on in the order the
            // repository returns them, unlike CreateNewEntity, which re-sorts them to the DTO
            // order.
            var dnsServers = Repository.GetByIdList<DnsAddress>(dto.DnsServers.Select(x => x.Id).ToList());
            entity.SetDnsServers(dnsServers);
            var winsServers = Repository.GetByIdList<WinsAddress>(dto.WinsServers.Select(x => x.Id).ToList());
            entity.SetWinsServers(winsServers);
        }

        /// <summary>
        /// Заполняет данными domain-модели DTO объект.
        /// </summary>
        public void FillDataFromEntityToDto2(TemplateContainer entity, TemplateContainerDto dto)
        {
            // Unlike the override, this method does not create new server lists, so entries are
            // appended to any the DTO already holds, and it leaves each entry's Id and DNS segment
            // fields unset.
            base.FillDataFromEntityToDto(entity, dto);

            dto.NodeType = entity.NodeType;
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            dto.TemplateContent = TemplateSerializer.ToXml(entity.GetTemplate());
            // IsValid is true only when every validation result succeeds; an empty result set
            // counts as valid, because All returns true on an empty sequence.
            dto.IsValid = entity.Validate().All(item => item.Success);

            foreach (var dnsServer in entity.DnsServers)
            {
                dto.DnsServers.Add(
                    new DnsWinsServerDto
                    {
                        NetworkNodeId = dnsServer.NetworkNode.Id,
                        Name = dnsServer.NetworkNode.Name,
                        NetworkName = dnsServer.NetworkNode.Network.Name,
                        NetworkNodeInnerId = dnsServer.NetworkNode.InnerNetworkIdentifier,
                        NetworkNumber = dnsServer.NetworkNode.NetworkNumber,
                        Type = DomainModelMapper2.GetDomainModel(dnsServer.NetworkNode.GetRealType()),
                        Address = dnsServer.IpAddress
                    });
            }

            foreach (var winsServer in entity.WinsServers)
            {
                dto.WinsServers.Add(
                    new DnsWinsServerDto
                    {
                        NetworkNodeId = winsServer.NetworkNode.Id,
                        Name = winsServer.NetworkNode.Name,
                        NetworkName = winsServer.NetworkNode.Network.Name,
                        NetworkNodeInnerId = winsServer.NetworkNode.InnerNetworkIdentifier,
                        NetworkNumber = winsServer.NetworkNode.NetworkNumber,
                        Type = DomainModelMapper2.GetDomainModel(winsServer.NetworkNode.GetRealType()),
                        Address = winsServer.IpAddress
                    });
            }
        }

        #endregion

        #region Overrides of BaseTranslator2<TemplateContainer,TemplateContainerDto>

        /// <summary>
        /// Создает новый entity на основании переноса из DTO соответствующих полей.
        /// </summary>
        protected override TemplateContainer CreateNewEntity(TemplateContainerDto dto)
        {
            // Applies the same field mapping as FillDataFromDtoToEntity, but without the base fill
            // or the state-entry marking.
            var entity = new TemplateContainer();
            entity.NodeType = dto.NodeType;
            entity.SetName(dto.Name, dto.NeedsCopy, Repository);
            entity.Description = dto.Description;
            entity.SetTemplate(
                dto.TemplateContent == null
                    ? new Contracts.Templates.Template(Contracts.Enumerations.TemplateNodeType.Any)
                    : TemplateSerializer.FromXml(dto.TemplateContent));

            // The repository result is sorted back into the DTO order by each Id's position in the
            // list. For example, DTO ids [7, 3] with the repository returning 3 then 7 gives
            // indexes 1 and 0, so the entity receives 7 then 3.
            var dnsServerIds = dto.DnsServers.Select(x => x.Id).ToList();
            var dnsServers = Repository.GetByIdList<DnsAddress>(dnsServerIds)
                .OrderBy(x => dnsServerIds.IndexOf(x.Id)).ToList();
            entity.SetDnsServers(dnsServers);
            var winsServerIds = dto.WinsServers.Select(x => x.Id).ToList();
            var winsServers = Repository.GetByIdList<WinsAddress>(winsServerIds)
                .OrderBy(x => winsServerIds.IndexOf(x.Id)).ToList();
            entity.SetWinsServers(winsServers);

            // Add followed by Save stores the entity within this method, so the returned entity
            // has already been saved.
            Repository.Add(entity);
            Repository.Save();

            return entity;
        }

        /// <summary>
        /// Заполняет данными domain-модели DTO объект.
        /// </summary>
        protected override void FillDataFromEntityToDto(TemplateContainer entity, TemplateContainerDto dto)
        {
            // Copies the base fields first, then the container fields and both server lists.
            base.FillDataFromEntityToDto(entity, dto);

            dto.NodeType = entity.NodeType;
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            dto.TemplateContent = TemplateSerializer.ToXml(entity.GetTemplate());
            dto.IsValid = entity.Validate().All(item => item.Success);

            // A fresh list replaces whatever the DTO held, so calling this method twice on the
            // same DTO does not duplicate entries.
            dto.DnsServers = new List<DnsWinsServerDto>();
            foreach (var dnsServer in entity.DnsServers)
            {
                // Each DNS entry also carries its own Id and the Id and name of its DNS segment;
                // both segment fields stay null when the address has no segment.
                dto.DnsServers.Add(
                    new DnsWinsServerDto
                    {
                        Id = dnsServer.Id,
                        NetworkNodeId = dnsServer.NetworkNode.Id,
                        Name = dnsServer.NetworkNode.Name,
                        NetworkName = dnsServer.NetworkNode.Network.Name,
                        NetworkNodeInnerId = dnsServer.NetworkNode.InnerNetworkIdentifier,
                        NetworkNumber = dnsServer.NetworkNode.NetworkNumber,
                        Type = DomainModelMapper2.GetDomainModel(dnsServer.NetworkNode.GetRealType()),
                        Address = dnsServer.IpAddress,
                        DnsSegmentId = dnsServer.DnsSegment == null
                            ? null
                            : dnsServer.DnsSegment.Id,
                        DnsSegmentName = dnsServer.DnsSegment == null ? null : dnsServer.DnsSegment.Name
                    });
            }

            // WINS entries are built like the DNS ones but have no segment fields.
            dto.WinsServers = new List<DnsWinsServerDto>();
            foreach (var winsServer in entity.WinsServers)
            {
                dto.WinsServers.Add(
                    new DnsWinsServerDto
                    {
                        Id = winsServer.Id,
                        NetworkNodeId = winsServer.NetworkNode.Id,
                        Name = winsServer.NetworkNode.Name,
                        NetworkName = winsServer.NetworkNode.Network.Name,
                        NetworkNodeInnerId = winsServer.NetworkNode.InnerNetworkIdentifier,
                        NetworkNumber = winsServer.NetworkNode.NetworkNumber,
                        Type = DomainModelMapper2.GetDomainModel(winsServer.NetworkNode.GetRealType()),
                        Address = winsServer.IpAddress
                    });
            }
        }

        /// <summary>
        /// Заполняет данными DTO объект domain-модели.
        /// </summary>
        protected override void FillDataFromDtoToEntity(TemplateContainerDto dto, TemplateContainer entity)
        {
            // Follows the same steps as FillDataFromDtoToEntity2 up to the template; only the
            // server lookup differs.
            base.FillDataFromDtoToEntity(dto, entity);

            if (dto.ActionType == ActionType.CreateAndUpdate)
            {
                entity.EntityStateEntry.MarkAsModified(false);
            }
            entity.NodeType = dto.NodeType;
            entity.SetName(dto.Name, dto.NeedsCopy, Repository);
            entity.Description = dto.Description;
            entity.SetTemplate(
                dto.TemplateContent == null
                    ? new Contracts.Templates.Template(Contracts.Enumerations.TemplateNodeType.Any)
                    : TemplateSerializer.FromXml(dto.TemplateContent));

            // Servers are matched by network node Id and IP address rather than by the DTO Id, so
            // DTO entries without an Id can still be resolved.
            FillDnsServersFromDtoToEntity(dto, entity);
            FillWinsServersFromDtoToEntity(dto, entity);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// For each DTO entry, takes the first DnsAddress whose network node Id and IP address both
        /// match. The result keeps the DTO order, and a duplicated DTO entry yields a duplicated
        /// address. Because First throws InvalidOperationException when nothing matches, one
        /// unknown entry aborts the whole update before SetDnsServers runs.
        /// </summary>
        private void FillDnsServersFromDtoToEntity(TemplateContainerDto dto, TemplateContainer entity)
        {
            var dnsServers = new List<DnsAddress>();
            foreach (var dnsServer in dto.DnsServers)
            {
                DnsAddress ds = Repository.Query<DnsAddress>().First(x => x.NetworkNode.Id == dnsServer.NetworkNodeId &&
                                                                          x.IpAddress == dnsServer.Address);
                dnsServers.Add(ds);
            }
            entity.SetDnsServers(dnsServers);
        }

        /// <summary>
        /// Mirrors the DNS lookup for WINS addresses: one query per DTO entry, results in DTO
        /// order, and an exception from First when no address matches.
        /// </summary>
        private void FillWinsServersFromDtoToEntity(TemplateContainerDto dto, TemplateContainer entity)
        {
            var winsServers = new List<WinsAddress>();
            foreach (var winsServerDto in dto.WinsServers)
            {
                WinsAddress ws = Repository.Query<WinsAddress>().First(x => x.NetworkNode.Id == winsServerDto.NetworkNodeId &&
                                                                            x.IpAddress == winsServerDto.Address);
                winsServers.Add(ws);
            }
            entity.SetWinsServers(winsServers);
        }

        #endregion
    }
}
