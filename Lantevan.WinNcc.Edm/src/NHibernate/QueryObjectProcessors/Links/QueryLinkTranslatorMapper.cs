/*
 * Maps a query link object to the translator that applies it to an NHibernate criteria. A static
 * constructor fills one shared dictionary by calling one registration method per source entity, so
 * every translator exists before the first lookup. GetTranslator derives a key from the incoming
 * link and returns the registered translator or throws. Each translator is built fluently. For
 * names the source and target entity types. Then either AssociatedBy names an association entity,
 * with NavigateSource and NavigateTarget selecting its two ends, or Direct names collection
 * properties to follow without an association entity.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    using System;
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    public sealed class QueryLinkTranslatorMapper
    {
        /// <summary>
        /// Filled only during static initialization and only read afterwards. Keys come from
        /// LinkPropertyTranslator.GetKey at registration and from LinkPropertyTranslatorKey.Create
        /// at lookup, so both must produce equal keys for a lookup to match.
        /// </summary>
        private static readonly Dictionary<LinkPropertyTranslatorKey, ILinkPropertyTranslator> translatorsMap =
            new Dictionary<LinkPropertyTranslatorKey, ILinkPropertyTranslator>();

        /// <summary>
        /// The order of these calls matters only when two translators yield the same key: whichever
        /// Register call runs later replaces the earlier one.
        /// </summary>
        static QueryLinkTranslatorMapper()
        {
            RegisterCoordinatorTranslators();
            RegisterNetworkNodeTranslators();
            RegisterUserTranslators();
            RegisterNetworkGroupTranslators();
            RegisterDivisionTranslators();
            RegisterAppliedTaskTranslators();
            RegisterWorkstationTranslators();
        }

        /// <summary>
        /// Nothing is created per call, so every caller whose link produces an equal key receives
        /// the same shared translator instance.
        /// </summary>
        public static ILinkPropertyTranslator GetTranslator(QueryLinkObject queryLink)
        {
            var key = LinkPropertyTranslatorKey.Create(queryLink);

            if (translatorsMap.ContainsKey(key))
            {
                return translatorsMap[key];
            }

            // A link whose combination was never registered fails here instead of returning null,
            // so a new pair needs a Register call in the matching method below.
            throw new NotImplementedException(string.Format("Translator not registered for Key={0}", key));
        }

        private static void Register(LinkPropertyTranslator translator)
        {
            // Indexer assignment is used instead of Add, so a repeated key overwrites the earlier
            // entry silently instead of throwing.
            translatorsMap[translator.GetKey()] = translator;
        }

        private static void RegisterAppliedTaskTranslators()
        {
            Register(LinkPropertyTranslator.For<AppliedTask, NetworkNode>()
                .AssociatedBy<AppliedTaskRegistration>()
                .NavigateSource(x => x.AppliedTask)
                .NavigateTarget(x => x.NetworkNode));
        }

        private static void RegisterCoordinatorTranslators()
        {
            Register(LinkPropertyTranslator.For<Coordinator, NetworkNode>()
                .AssociatedBy<NetworkNodesLink>()
                .NavigateSource(x => x.FirstNetworkNode)
                .NavigateTarget(x => x.SecondNetworkNode)
                .InAnyOrder());

            Register(LinkPropertyTranslator.For<Coordinator, User>()
                .AssociatedBy<Collective>()
                .NavigateSource(x => x.NetworkNode)
                .NavigateTarget(x => x.LinkableNetworkObject)
                .InAnyOrder());

            // Direct with two selectors: a coordinator pair is followed through
            // InterserverChannels1 and InterserverChannels2 instead of through an association
            // entity.
            Register(LinkPropertyTranslator.For<Coordinator, Coordinator>()
                .Direct(x => x.InterserverChannels1, x => x.InterserverChannels2));
        }

        private static void RegisterDivisionTranslators()
        {
            // Division to User is registered twice, first through UserDivisionLink and then
            // through UserDivisionRegistration. If GetKey does not tell the two association
            // entities apart, the second registration replaces the first.
            Register(LinkPropertyTranslator.For<Division, User>()
                .AssociatedBy<UserDivisionLink>()
                .NavigateSource(x => x.Division)
                .NavigateTarget(x => x.User));

            Register(LinkPropertyTranslator.For<Division, User>()
                .AssociatedBy<UserDivisionRegistration>()
                .NavigateSource(x => x.Division)
                .NavigateTarget(x => x.User));
        }

        private static void RegisterNetworkGroupTranslators()
        {
            Register(LinkPropertyTranslator.For<NetworkGroup, NetworkNode>()
                .AssociatedBy<NetworkGroupNodeLink>()
                .NavigateSource(x => x.NetworkGroup)
                .NavigateTarget(x => x.NetworkNode));

            Register(LinkPropertyTranslator.For<NetworkGroup, NetworkGroup>()
                .AssociatedBy<NetworkGroupsLink>()
                .NavigateSource(x => x.NetworkGroup1)
                .NavigateTarget(x => x.NetworkGroup2)
                .InAnyOrder());

            // This is the same type pair as the NetworkGroupNodeLink registration above, but built
            // with Direct over a NetworkGroups collection, so both are kept only if their keys
            // differ.
            Register(LinkPropertyTranslator.For<NetworkGroup, NetworkNode>()
                .Direct(x => x.NetworkGroups));

            Register(LinkPropertyTranslator.For<NetworkGroup, Coordinator>()
                .Direct(x => x.NetworkGroups));

            Register(LinkPropertyTranslator.For<NetworkGroup, Workstation>()
                .Direct(x => x.NetworkGroups));
        }

        private static void RegisterNetworkNodeTranslators()
        {
            Register(LinkPropertyTranslator.For<NetworkNode, AppliedTask>()
                .AssociatedBy<AppliedTaskRegistration>()
                .NavigateSource(x => x.NetworkNode)
                .NavigateTarget(x => x.AppliedTask));

            Register(LinkPropertyTranslator.For<NetworkNode, NetworkNode>()
                .AssociatedBy<NetworkNodesLink>()
                .NavigateSource(x => x.FirstNetworkNode)
                .NavigateTarget(x => x.SecondNetworkNode)
                .InAnyOrder());

            Register(LinkPropertyTranslator.For<NetworkNode, User>()
                .AssociatedBy<Collective>()
                .NavigateSource(x => x.NetworkNode)
                .NavigateTarget(x => x.LinkableNetworkObject));

            Register(LinkPropertyTranslator.For<NetworkNode, NetworkGroup>()
                .AssociatedBy<NetworkGroupNodeLink>()
                .NavigateSource(x => x.NetworkNode)
                .NavigateTarget(x => x.NetworkGroup));

            Register(LinkPropertyTranslator.For<NetworkNode, NetworkGroup>()
                .Direct(x => x.NetworkNodes));
        }

        private static void RegisterUserTranslators()
        {
            Register(LinkPropertyTranslator.For<User, NetworkNode>()
                .AssociatedBy<Collective>()
                .NavigateSource(x => x.LinkableNetworkObject)
                .NavigateTarget(x => x.NetworkNode)
                .InAnyOrder());

            Register(LinkPropertyTranslator.For<User, User>()
                .AssociatedBy<UsersLink>()
                .NavigateSource(x => x.FirstLinkedUser)
                .NavigateTarget(x => x.SecondLinkedUser)
                .InAnyOrder());

            Register(LinkPropertyTranslator.For<User, Division>()
                .AssociatedBy<UserDivisionLink>()
                .NavigateSource(x => x.User)
                .NavigateTarget(x => x.Division));

            Register(LinkPropertyTranslator.For<User, Division>()
                .AssociatedBy<UserDivisionRegistration>()
                .NavigateSource(x => x.User)
                .NavigateTarget(x => x.Division));

            // This repeats the Collective association from the first User registration without
            // InAnyOrder. If the keys are equal, this later entry is the one kept.
            Register(LinkPropertyTranslator.For<User, NetworkNode>()
                .AssociatedBy<Collective>()
                .NavigateSource(x => x.LinkableNetworkObject)
                .NavigateTarget(x => x.NetworkNode));
        }

        private static void RegisterWorkstationTranslators()
        {
            Register(LinkPropertyTranslator.For<Workstation, User>()
                .AssociatedBy<Collective>()
                .NavigateSource(x => x.NetworkNode)
                .NavigateTarget(x => x.LinkableNetworkObject));
        }
    }
}
