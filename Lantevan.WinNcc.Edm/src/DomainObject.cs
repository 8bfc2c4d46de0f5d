/*
 * Adds lazy id assignment to domain objects. The first read of Id, while it still equals
 * UnsavedValue, takes the next value from EntityIdGenerator keyed by T and stores it, and later
 * reads return that stored value.
 */
using Lantevan.WinNcc.Edm.NHibernate.Maps;

namespace Lantevan.WinNcc.Edm
{
    public class DomainObject<T> : DomainObject
        where T : DomainObject
    {
        #region Public Properties

        /// <summary>
        /// Идентификатор строки в таблице СУБД.
        /// Является первичным ключом.
        /// </summary>
        public override int Id
        {
            get
            {
                if (base.Id == UnsavedValue)
                    base.Id = GetNextId();

                return base.Id;
            }
        }
        #endregion

        #region Private Methods

        private int GetNextId()
        {
            return EntityIdGenerator.NextId<T>();
        }

        #endregion
    }
}
