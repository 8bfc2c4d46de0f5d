/*
 * Maps NetworkDictionary to an assigned-key table holding a required timestamp, blob content, the
 * dictionary type as an integer TypeId column and an optional link to a network node.
 */
using System;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Mapping.ByCode.Impl;
using Lantevan.WinNcc.Contracts.Enumerations;
namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// The NetworkDictionaryMap mapping
    /// </summary>
    public class NetworkDictionaryMap : DomainObjectMap<NetworkDictionary>
    {
        public NetworkDictionaryMap() : base()
        {
            Table(GetAssignedIdTableName());

            Id(x => x.Id, AssignedIdMapper);
            Property(x => x.Time, map => map.NotNullable(true));
            Property(x => x.Content, map => map.Type(NHibernateUtil.BinaryBlob));
            Property(x => x.DictionaryType, map =>
            {
                map.Column("TypeId");
                map.Access(Accessor.Field);
                map.Type(NHibernateUtil.Int32);
            });
            // No cascade is set, so the referenced node must already be persisted when the
            // dictionary is flushed.
            ManyToOne(x => x.NetworkNode, map =>
            {
                map.Column("NetworkNodeID");
            });
        }
    }
}
