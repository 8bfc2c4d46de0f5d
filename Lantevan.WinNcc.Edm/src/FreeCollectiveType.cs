/*
 * Entity that holds a collective type identifier under its own Id; the public constructor draws
 * that Id from EntityIdGenerator at creation, before any save.
 */
using Lantevan.WinNcc.Edm.NHibernate.Maps;

namespace Lantevan.WinNcc.Edm
{
    public class FreeCollectiveType : EntityKeyObject
    {
        public FreeCollectiveType(int collectiveTypeIdentifier)
        {
            Id = EntityIdGenerator.NextId<FreeCollectiveType>();
            CollectiveTypeIdentifier = collectiveTypeIdentifier;
        }

        /// <summary>
        /// Parameterless constructor for NHibernate to create instances when it loads rows.
        /// </summary>
        protected FreeCollectiveType()
            : base()
        {
        }

        /// <summary>
        /// Идентификатор коллективного объекта
        /// </summary>
        public virtual int CollectiveTypeIdentifier { get; set; }        
    }
}
