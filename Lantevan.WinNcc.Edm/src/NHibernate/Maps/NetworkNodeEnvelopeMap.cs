/*
 * Maps the link row between one network node and one envelope, plus a transport envelope name,
 * with both references held as foreign-key columns.
 */
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    // ReSharper disable once UnusedMember.Global
    public class NetworkNodeEnvelopeMap : DomainObjectMap<NetworkNodeEnvelope>
    {
        public NetworkNodeEnvelopeMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
            
            Property(x => x.TransportEnvelopeName);
            
            ManyToOne(x => x.NetworkNode, map =>
            {
                map.Column("NetworkNodeId");
            });
            // The envelope's set is inverse, so this reference alone decides the stored
            // EnvelopeId.
            ManyToOne(x => x.Envelope, map =>
            {
                map.Column("EnvelopeId");
            });
        }
    }
}
