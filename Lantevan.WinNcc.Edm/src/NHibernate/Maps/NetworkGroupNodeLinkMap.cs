/*
 * Maps NetworkGroupNodeLink with an assigned Id. Each side of the link is mapped twice on one
 * column: once as a plain ID property and once as a many-to-one reference.
 */
using Lantevan.WinNcc.Edm;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Маппинг для <see cref="NetworkGroupNodeLink"/>
    /// </summary>
    public class NetworkGroupNodeLinkMap : DomainObjectMap<NetworkGroupNodeLink>
    {
        public NetworkGroupNodeLinkMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);

            Property(x => x.NetworkGroupID, map =>
                {
                    map.Column("NetworkGroupID");
             });

            Property(x => x.NetworkNodeID, map =>
                {
                    map.Column("NetworkNodeID");
                });

            // Insert(false) and Update(false) let only the NetworkGroupID property write this
            // column, so two mappings never write it at once; the reference is load-only.
            ManyToOne(x => x.NetworkGroup, map =>
                {
                    map.Column("NetworkGroupID");
                    map.Insert(false);
                    map.Update(false);
                });
            
            // The same applies to NetworkNodeID: setting NetworkNode alone does not change the
            // stored ID.
            ManyToOne(x => x.NetworkNode, map =>
                {
                    map.Column("NetworkNodeID");
                    map.Insert(false);
                    map.Update(false);
                });
            
        }

    }
}
