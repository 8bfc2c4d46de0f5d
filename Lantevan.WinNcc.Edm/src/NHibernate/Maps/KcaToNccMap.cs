/*
 * Maps KcaToNcc onto [Exc].[KcaToNcc]. ObjectID is nullable, while InformationTypeID and
 * UpdateDateTime are required.
 */
using System;
using NHibernate;
using NHibernate.Mapping.ByCode;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    ///         Маппинг для <see cref="KcaToNcc"/>
    /// </summary>
    public class KcaToNccMap : EntityKeyObjectMap<KcaToNcc>
    {
        public KcaToNccMap()
        {
            Table("[Exc].[KcaToNcc]");

            Property(x => x.ObjectID);
            Property(x => x.InformationType, map =>
                                            {
                                                map.Column("InformationTypeID");
                                                // InformationType has only a getter, so NHibernate
                                                // reads and writes the private informationType int
                                                // field directly. Int32 matches that field rather
                                                // than the enum.
                                                map.Access(Accessor.Field);
                                                map.Type(NHibernateUtil.Int32);
                                                map.NotNullable(true);
                                            });
            Property(x => x.UpdateDateTime, map => map.NotNullable(true));
        }
    }
}
