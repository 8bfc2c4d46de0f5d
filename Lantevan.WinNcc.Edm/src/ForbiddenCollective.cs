/*
 * An entity that records a collective type identifier against a node's inner network identifier,
 * with an Enabled flag.
 */
using Lantevan.WinNcc.Edm.NHibernate.Maps;

namespace Lantevan.WinNcc.Edm
{
    public class ForbiddenCollective : DomainObject
    {
        #region Constructors
        public ForbiddenCollective(int collectiveTypeIdentifier, int nodeInnerNetworkId)
        {
            // The non-generic DomainObject base does not assign ids lazily, so the constructor
            // takes one from the generator up front; Enabled stays false.
            this.Id = EntityIdGenerator.NextId<ForbiddenCollective>();
            this.CollectiveTypeIdentifier = collectiveTypeIdentifier;
            this.InnerNetworkIdentifier = nodeInnerNetworkId;
        }

        protected ForbiddenCollective() :
            base()
        {
        }

        #endregion

        #region Public Properties

        public virtual bool Enabled { get; set; }
        public virtual int InnerNetworkIdentifier { get; set; }
        public virtual int CollectiveTypeIdentifier { get; set; }
        #endregion
    }
}
