/*
 * Builds a statistics DTO that counts, for each applied-task registration property, how many
 * additional-property registrations exist for one node in one network. BuildStatistics loads the
 * node and the network by the ids given to the constructor, picks the enum properties mapped to
 * int, and asks the repository for one count per property.
 */
using System;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    public sealed class AppliedTaskRegistrationStatisticsBuilder
    {
        private readonly ILicenseContainer licenseContainer;
        private readonly int networkId;
        private readonly int nodeId;
        private readonly IEntityRepository repository;

        public AppliedTaskRegistrationStatisticsBuilder(IEntityRepository repository, ILicenseContainer licenseContainer, int networkId, int nodeId)
        {
            this.licenseContainer = licenseContainer;
            this.nodeId = nodeId;
            this.networkId = networkId;
            this.repository = repository;
        }

        /// <summary>
        /// Построение статистики.
        /// </summary>
        /// <returns>
        /// Ответ с построенной статистикой.
        /// </returns>
        public AppliedTaskRegistrationStatisticsDto BuildStatistics()
        {
            var node = this.repository.GetById<NetworkNode>(this.nodeId);
            var network = this.repository.GetById<Network>(this.networkId);

            var statistics = new AppliedTaskRegistrationStatisticsDto();

            // Only properties that EnumParser maps to int are counted, so every other enum member
            // gets no entry in the result.
            var appliedTaskProperties = Enum.GetValues(typeof(AppliedTaskRegistrationPropertyName)).Cast<AppliedTaskRegistrationPropertyName>()
                                            .Where(property => EnumParser.GetEnumMappedPropertyType(property, typeof(string)) == typeof(int));

            foreach (AppliedTaskRegistrationPropertyName property in appliedTaskProperties)
            {
                // The network is identified by its Number rather than its id, and the node entity
                // itself is passed; the indexer assignment sets exactly one count per property.
                statistics.AppliedTaskPropertyRegistrationsCount[property] =
                    this.repository.GetAmountOfAdditionalProperties(property, network.Number, node);
            }

            return statistics;
        }
    }
}
