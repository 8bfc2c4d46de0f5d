/*
 * Entity holding an inner network id, a variant and a deletion flag. Its constructor gives each
 * instance its own EntityStateEntry for recording changes.
 */
using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    public class FreeNodeIdentifier : DomainObject<FreeNodeIdentifier>, INccEntity2
    {
        public FreeNodeIdentifier()
        {
            EntityStateEntry = new EntityStateEntry();
        }
        public virtual int InnerNetworkId { get; set; }

        public virtual int Variant { get; set; }

        /// <summary>
        /// Признак необходимости удаления
        /// </summary>
        public virtual bool MarkForDelete { get; set; }

        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
    }
}
