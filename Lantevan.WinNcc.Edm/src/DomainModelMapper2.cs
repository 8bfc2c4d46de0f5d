/*
 * Maps between DomainModel values and entity types in both directions. The static constructor
 * fills two static dictionaries once, and later calls only read them. GetDomainModel looks up a
 * type and GetEntityType looks up a model, and each throws ArgumentOutOfRangeException for a key
 * that was never registered. The generic GetDomainModel<T> only forwards typeof(T).
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Edm
{
    public static class DomainModelMapper2
    {
        #region Static Fields and Constants

        /// <summary>
        /// Holds the model-to-type direction; if two types are registered under one model, the one
        /// registered last wins.
        /// </summary>
        private static readonly Dictionary<DomainModel, Type> modelToTypeCache = new Dictionary<DomainModel, Type>();
        /// <summary>
        /// Holds the type-to-model direction, keyed by the exact Type, so a subclass of a
        /// registered type is not found unless it is registered itself.
        /// </summary>
        private static readonly Dictionary<Type, DomainModel> typeToModelCache = new Dictionary<Type, DomainModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters only where a key repeats, because Register overwrites. For example,
        /// DnsAddress is registered as DomainModel.DnsServer, so GetDomainModel(typeof(DnsAddress))
        /// returns DnsServer and GetEntityType(DomainModel.DnsServer) returns typeof(DnsAddress).
        /// </summary>
        static DomainModelMapper2()
        {
            Register<Network>(DomainModel.Network);
            Register<Coordinator>(DomainModel.Coordinator);
            Register<Workstation>(DomainModel.Workstation);
            Register<NetworkNode>(DomainModel.NetworkNode);
            Register<User>(DomainModel.User);
            Register<Division>(DomainModel.Division);
            Register<LinkableNetworkObject>(DomainModel.LinkableNetworkObject);
            Register<NetworkGroup>(DomainModel.NetworkGroup);
            Register<NetworkObject>(DomainModel.NetworkObject);
            Register<AppliedTask>(DomainModel.AppliedTask);
            Register<Collective>(DomainModel.Collective);
            Register<UserDivisionRegistration>(DomainModel.UserDivisionRegistration);
            Register<AppliedTaskRegistration>(DomainModel.AppliedTaskRegistration);
            Register<TunnelIPRange>(DomainModel.TunnelIPRange);
            Register<UserAlias>(DomainModel.UserAlias);
            Register<OwnIPAddress>(DomainModel.OwnIPAddress);
            Register<DnsName>(DomainModel.DnsName);
            Register<KcaToNcc>(DomainModel.KcaToNcc);
            Register<ImportContent>(DomainModel.ImportContent);
            Register<Export>(DomainModel.Export);
            Register<UsersLink>(DomainModel.UsersLink);
            Register<UserDivisionLink>(DomainModel.UserDivisionLink);
            Register<NetworkNodesLink>(DomainModel.NetworkNodesLink);
            Register<SoftwareUpdate>(DomainModel.SoftwareUpdate);
            Register<Import>(DomainModel.Import);
            Register<RcRequest>(DomainModel.RcRequest);
            Register<RcResponse>(DomainModel.RcResponse);
            Register<ServerSettings>(DomainModel.ServerSettings);
            Register<Envelope>(DomainModel.Envelope);
            Register<RplForKca>(DomainModel.RplForKca);
            Register<License>(DomainModel.License);
            Register<CertificateFile>(DomainModel.CertificateFile);
            Register<NetworkNodeKeyInfo>(DomainModel.NetworkNodeKeyInfo);
            Register<KcaCertificateFile>(DomainModel.KcaCertificateFile);
            Register<ImportFile>(DomainModel.ImportFile);
            Register<SystemUser>(DomainModel.SystemUser);
            Register<Conflict>(DomainModel.Conflict);
            Register<FirewallSettings>(DomainModel.FirewallSettings);
            Register<ConfigSettings>(DomainModel.ConfigSettings);
            Register<TemplateContainer>(DomainModel.TemplateContainer);
            Register<NetworkGroupsLink>(DomainModel.NetworkGroupsLink);
            Register<NetworkGroupNodeLink>(DomainModel.NetworkGroupNodeLink);
            Register<DnsWinsAddress>(DomainModel.DnsWinsServer);
            Register<DnsAddress>(DomainModel.DnsServer);
            Register<WinsAddress>(DomainModel.WinsServer);
            Register<Endpoint>(DomainModel.Endpoint);
            Register<DnsSegment>(DomainModel.DnsSegment);
            Register<DnsZone>(DomainModel.DnsZone);
            Register<FreeNodeIdentifier>(DomainModel.FreeNodeIdentifier);
            Register<FreeUserIdentifier>(DomainModel.FreeUserIdentifier);
            // This type maps to DomainModel.None, so GetDomainModel returns Empty for it. Any
            // second type registered as empty would replace it in the model-to-type direction and
            // leave GetEntityType(Empty) pointing at that type.
            RegisterEmptyModel<AppliedTaskRegistrationProperty>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The ContainsKey test and the indexer read a dictionary that is no longer written, so the
        /// result is stable. A null entityType makes ContainsKey throw ArgumentNullException
        /// instead of the range exception.
        /// </summary>
        public static DomainModel GetDomainModel(Type entityType)
        {
            if (!typeToModelCache.ContainsKey(entityType))
                throw new ArgumentOutOfRangeException(string.Format("entityType = {0}", entityType));

            return typeToModelCache[entityType];
        }

        /// <summary>
        /// The EntityKeyObject constraint only limits callers; a T that satisfies it but was never
        /// registered still throws ArgumentOutOfRangeException.
        /// </summary>
        public static DomainModel GetDomainModel<T>()
            where T : EntityKeyObject
        {
            return GetDomainModel(typeof(T));
        }

        /// <summary>
        /// Any value never passed to Register throws ArgumentOutOfRangeException, and that includes
        /// an integer cast to DomainModel outside the defined names.
        /// </summary>
        public static Type GetEntityType(DomainModel domainModel)
        {
            if (!modelToTypeCache.ContainsKey(domainModel))
                throw new ArgumentOutOfRangeException(string.Format("domainModel = {0}", domainModel));

            return modelToTypeCache[domainModel];
        }


        #endregion

        #region Private Methods
        /// <summary>
        /// Indexer assignment overwrites instead of throwing on duplicates. Registering a type a
        /// second time moves it to the new model, while the old model still maps back to that type.
        /// </summary>
        private static void Register<TEntity>(DomainModel domainModel)
            where TEntity : EntityKeyObject
        {
            modelToTypeCache[domainModel] = typeof(TEntity);
            typeToModelCache[typeof(TEntity)] = domainModel;
        }

        /// <summary>
        /// Shorthand for Register with DomainModel.None, so both dictionaries gain a None entry.
        /// </summary>
        private static void RegisterEmptyModel<TEntity>() where TEntity : EntityKeyObject
        {
            Register<TEntity>(DomainModel.None);
        }

        #endregion
    }
}
