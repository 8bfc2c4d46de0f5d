/*
 * Makes ChangeStamp the NHibernate version column for every derived map. It is binary and always
 * generated by the database, so NHibernate reads it back instead of writing it.
 */
using System;
using System.Linq.Expressions;

using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm
{
    public class DomainObjectMap<T> : EntityKeyObjectMap<T>
        where T : DomainObject
    {
        public DomainObjectMap()
        {
            this.Version(
                x => x.ChangeStamp,
                map =>
                {
                    map.Generated(VersionGeneration.Always);
                    map.Type(NHibernateUtil.Binary);
                });
        }
    }
}
