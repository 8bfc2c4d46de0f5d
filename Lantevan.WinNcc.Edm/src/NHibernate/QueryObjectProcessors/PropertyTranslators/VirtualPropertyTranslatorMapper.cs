/*
 * Supplies, per domain model, the virtual properties that are resolved through join chains or
 * special conditions. A static constructor builds one dictionary of lists once, and GetTranslators
 * hands out the list for a model, or an empty one when the model has no entry.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    using System.Collections.Generic;
    using Contracts;

    public static class VirtualPropertyTranslatorMapper
    {
        /// <summary>
        /// Populated only in the static constructor with Add, so listing the same DomainModel twice
        /// would throw during type initialization and leave the whole class unusable.
        /// </summary>
        private static readonly Dictionary<DomainModel, List<PropertyTranslator>> virtualProperties = new Dictionary<DomainModel, List<PropertyTranslator>>();

        static VirtualPropertyTranslatorMapper()
        {
            // Each entry names a virtual property and the InnerJoin chain behind it. For Network
            // the chain passes through NetworkNode before reaching Network and its Id, while
            // AppliedTaskCode needs a single join.
            virtualProperties.Add(DomainModel.AppliedTask, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("AppliedTaskCode").InnerJoin("AppliedTask", "Code"),
                VirtualPropertyTranslator.For("Network").InnerJoin("NetworkNode").InnerJoin("Network", "Id"),
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("NetworkNode").InnerJoin("Network", "IsOwnNetwork"),
                VirtualPropertyTranslator.For("NodeName").InnerJoin("NetworkNode", "Name")
            });

            virtualProperties.Add(DomainModel.Channel, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("Network", "IsOwnNetwork"),
                VirtualPropertyTranslator.For("NetworkNumber").InnerJoin("Network", "Number")
            });

            // Workstations and Workstation, registered below, are separate keys with separate
            // lists.
            virtualProperties.Add(DomainModel.Workstations, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("Network", "IsOwnNetwork"),
                VirtualPropertyTranslator.For("NetworkId").InnerJoin("Network", "Id")
            });

            virtualProperties.Add(DomainModel.Conflict, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("ConflictTypeId").InnerJoin("ConflictType", "Id"), 
            });

            virtualProperties.Add(DomainModel.UserConflict, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("UserNetwork").InnerJoin("User").InnerJoin("Network", "Id"),
                VirtualPropertyTranslator.For("DivisionNetwork").InnerJoin("Division").InnerJoin("Network", "Id"),
                VirtualPropertyTranslator.For("UserName").InnerJoin("User", "Name"),
                VirtualPropertyTranslator.For("DivisionName").InnerJoin("Division", "Name")
            });

            virtualProperties.Add(DomainModel.UserDivisionRegistration, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("UserName").InnerJoin("User", "Name"),
                VirtualPropertyTranslator.For("DivisionName").InnerJoin("Division", "Name")
            });

            virtualProperties.Add(DomainModel.Coordinator, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("Network", "IsOwnNetwork")
            });

            virtualProperties.Add(DomainModel.CoordinatorConflict, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("Network", "IsOwnNetwork")
            });

            virtualProperties.Add(DomainModel.Workstation, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("IsOwnNetwork").InnerJoin("Network", "IsOwnNetwork")
            });

            // User entries are built with NotEmpty over UserDivisionLinks and with
            // UserHasLinkedUser instead of an InnerJoin chain.
            virtualProperties.Add(DomainModel.User, new List<PropertyTranslator>
            {
                VirtualPropertyTranslator.For("HasDivisionLinks").NotEmpty("UserDivisionLinks"),
                VirtualPropertyTranslator.For("HasLinkedUser").UserHasLinkedUser()
            });
        }

        public static List<PropertyTranslator> GetTranslators(DomainModel domainModel)
        {
            // Models without an entry get a fresh empty list. Registered models get the stored
            // list itself, so a caller that modifies it changes what every later caller receives.
            if (!virtualProperties.ContainsKey(domainModel))
            {
                return new List<PropertyTranslator>();
            }
            return virtualProperties[domainModel];
        }
    }
}
