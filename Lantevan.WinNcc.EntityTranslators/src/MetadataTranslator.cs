/*
 * Converts the non-base metadata kinds between entity and DTO form in both directions. String
 * metadata is copied into a new instance either way. A list of network nodes appears as
 * NetworkNodesDtoMetadata on the DTO side and as GenericMetadata of a NetworkNode array on the
 * entity side. Going in, nodes are resolved by Id from the repository; going out, they are
 * converted by per-type translators. Any other kind yields null.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор специальных метаданных.
    /// </summary>
    public class MetadataTranslator
    {
        /// <summary>
        /// Used only to resolve network nodes by Id when a DTO node list is turned back into
        /// entities.
        /// </summary>
        private readonly IEntityRepository repository;

        public MetadataTranslator(IEntityRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Преобразоват из ДТО в сущность EDM (только для не базовых типов).
        /// </summary>
        /// <param name="dto">ДТО.</param>
        /// <returns>Сущность.</returns>
        public BaseMetadata FillDataFromDtoToEntity(BaseMetadata dto)
        {
            // и тип с конкретным значением для строковых метаданных.
            if (dto is StringMetadata)
            {
                return new StringMetadata(((StringMetadata)dto).Value);
            }

            if (dto is NetworkNodesDtoMetadata)
            {
                var genericMetadata = new GenericMetadata<NetworkNode[]>();
                // Each DTO node is looked up by its Id alone, and its other fields are ignored.
                // For example, DTO nodes 3 and 7 become the repository's nodes 3 and 7, in the
                // same order.
                genericMetadata.Value = ((NetworkNodesDtoMetadata)dto).Value.Select(
                    networkNode => repository.GetById<NetworkNode>(networkNode.Id))
                    .ToArray();
                return genericMetadata;
            }

            return null;
        }

        /// <summary>
        /// Преобразовать из сущности в ДТО (только для не базовых типов).
        /// </summary>
        /// <param name="entity">Сущность.</param>
        /// <returns>ДТО.</returns>
        public BaseMetadata FillDataFromEntityToDto(BaseMetadata entity)
        {
            // типы с конкретным значением для строковых метаданных.
            if (entity is StringMetadata)
            {
                return new StringMetadata(((StringMetadata)entity).Value);
            }

            var genericMetadata = entity as GenericMetadata<NetworkNode[]>;
            if (genericMetadata != null)
            {
                var metadata = new NetworkNodesDtoMetadata();
                // ToArray runs the lazy iterator to its end here, which also disposes the three
                // translators it opens.
                metadata.Value = GetNetworkNodeDtos(genericMetadata.Value).ToArray();
                return metadata;
            }
            
            return null;
        }

        private IEnumerable<NetworkNodeDto> GetNetworkNodeDtos(IEnumerable<NetworkNode> networkNodes)
        {
            // One translator per node kind is created once and reused for every node. Because this
            // is an iterator, they are disposed only when enumeration finishes or its enumerator
            // is disposed.
            using (var coordinatorTranslator = ServiceLocator.Current.CreateTranslator2(DomainModel.Coordinator))
            using (var workstationTranslator = ServiceLocator.Current.CreateTranslator2(DomainModel.Workstation))
            using (var endpointTranslator = ServiceLocator.Current.CreateTranslator2(DomainModel.Endpoint))
            {
                #pragma warning disable 3001
                foreach (var networkNode in networkNodes)
                {
                    if (networkNode.IsType<Coordinator>())
                    {
                        yield return coordinatorTranslator.ConvertEntityObjectToDto(networkNode.Self as Coordinator, true) as NetworkNodeDto;
                        continue;
                    }

                    if (networkNode.IsType<Workstation>())
                    {
                        yield return workstationTranslator.ConvertEntityObjectToDto(networkNode.Self as Workstation, true) as NetworkNodeDto;
                        continue;
                    }
                    
                    // A node that is none of the three kinds yields nothing, so the output can be
                    // shorter than the input.
                    if (networkNode.IsType<Endpoint>())
                    {
                        yield return endpointTranslator.ConvertEntityObjectToDto(networkNode.Self as Endpoint, true) as NetworkNodeDto;
                    }
                }
                #pragma warning restore 3001
            }
        }
    }
}
