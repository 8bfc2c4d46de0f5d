/*
 * Maps the License domain object to a database table with NHibernate mapping by code. It declares
 * for each property the column, type, access strategy and nullability. All of the mapping is done
 * in the constructor.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Представляет собой класс, устанавливающий соответствие между объектом Edm и БД.
    /// </summary>
    public class LicenseMap : DomainObjectMap<License>
    {
        #region Constructors

        /// <summary>
        /// Создает экземпляр класса <see cref="LicenseMap"/>.
        /// </summary>
        public LicenseMap()
        {
            Table("[Ncc].[License]");

            // Stored as Int32 in column TypeId. Accessor.Field makes NHibernate read and write the
            // backing field, so any setter logic is bypassed when an object is loaded.
            Property(x => x.LicenseType,
                map =>
                    {
                        map.Column("TypeId");
                        map.Access(Accessor.Field);
                        map.Type(NHibernateUtil.Int32);
                        map.NotNullable(true);
                    });

            Property(x => x.Content,
                map =>
                    {
                        map.NotNullable(true);
                        // StringClob lets the license text exceed the normal string length limit.
                        // No column name is given, so NHibernate uses its default name for the
                        // property.
                        map.Type(NHibernateUtil.StringClob);
                        map.Access(Accessor.Field);
                    });

            Property(x => x.LicenseVersion,
                map =>
                    {
                        // The column name differs from the property name, so renaming either side
                        // means updating this mapping.
                        map.Column("Version");
                        map.Access(Accessor.Field);
                        map.Type(NHibernateUtil.Int32);
                        map.NotNullable(true);
                    });

            Property(x => x.FormatVersion,
                map =>
                    {
                        map.Column("FormatVersion");
                        map.Access(Accessor.Field);
                        map.Type(NHibernateUtil.Int32);
                        map.NotNullable(true);
                    });

            // Only the column name is set here, so MAC uses NHibernate's default type, access and
            // nullability.
            Property(x => x.Mac, map => map.Column("MAC"));

            // NetworkId is a nullable foreign key, so a license can be saved without a Network.
            ManyToOne(x => x.Network, colmap =>
                {
                    colmap.Column("NetworkId");
                    colmap.NotNullable(false);
                });
        }

        #endregion
    }
}
