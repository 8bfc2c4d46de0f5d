using System.Xml.Serialization;

using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>Link between a network group and a network node.</summary>
    public class NetworkGroupNodeLink : DomainObject<NetworkGroupNodeLink>, INccEntity2
    {
        /// <summary>Initializes a new instance of the Lantevan.WinNcc.Edm.NetworkGroupNodeLink class.</summary>
        /// <param name="networkGroupId">Identifier for the network group.</param>
        /// <param name="networkNodeId">Identifier for the network node.</param>
        public NetworkGroupNodeLink(int networkGroupId, int networkNodeId)
            : this()
        {
            // Only the identifiers are set here; the NetworkGroup and NetworkNode navigation
            // properties stay null until something else fills them.
            NetworkGroupID = networkGroupId;
            NetworkNodeID = networkNodeId;
        }

        /// <summary>Initializes a new instance of the Lantevan.WinNcc.Edm.NetworkGroupNodeLink class.</summary>
        protected NetworkGroupNodeLink()
        {
            // Every instance, including ones the persistence layer builds through this protected
            // constructor, gets its own state entry, so EntityStateEntry is never null after
            // construction.
            EntityStateEntry = new EventDataManagement.EntityStateEntry();
        }

        /// <summary>Gets or sets the identifier for the network node.</summary>
        /// <value>The identifier of the network node.</value>
        public virtual int NetworkNodeID { get; set; }

        /// <summary>Gets or sets identifier for the network group.</summary>
        /// <value>The identifier of the network group.</value>
        public virtual int NetworkGroupID { get; set; }

        /// <summary>Gets or sets the network group.</summary>
        /// <value>The network group.</value>
        public virtual NetworkGroup NetworkGroup { get; set; }

        /// <summary>Gets or sets the network node.</summary>
        /// <value>The network node.</value>
        public virtual NetworkNode NetworkNode { get; set; }

        /// <summary>Gets the entity state entry.</summary>
        /// <value>The entity state entry.</value>
        public virtual EventDataManagement.EntityStateEntry EntityStateEntry
        {
            // Virtual members let the persistence layer create proxies for this entity.
            get;
            // The setter is protected, so outside code can read the state entry but cannot replace
            // it.
            protected set;
        }
    }
}
