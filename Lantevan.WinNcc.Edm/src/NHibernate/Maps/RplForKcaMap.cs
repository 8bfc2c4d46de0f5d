/*
 * Maps RplForKca to [Exc].[RplForKca] with an assigned key that doubles as the link to its
 * RplRequest. Status and action type are stored as non-null integers through backing fields, and
 * Content is stored as a binary blob.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Сопоставление класса <see cref="RplForKca"/>
    /// </summary>
    public class RplForKcaMap : DomainObjectMap<RplForKca>
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RplForKcaMap()
        {
            Table("[Exc].[RplForKca]");
            Id(x => x.Id, m =>
              {
                  m.Column("Id");
                  // Assigned, not generated: the caller must set Id to the owning request's Id,
                  // because the same column also carries the RplRequest reference.
                  m.Generator(Generators.Assigned);
              });
            Property(x => x.RplKcaStatus, m =>
            {
                m.Column("RplKcaStatusId");
                m.Access(Accessor.Field);
                m.Type(NHibernateUtil.Int32);
                m.NotNullable(true);
            });
            Property(x => x.ActionType, m =>
            {
                m.Column("ActionTypeId");
                m.Access(Accessor.Field);
                m.Type(NHibernateUtil.Int32);
                m.NotNullable(true);
            });
            Property(x => x.CreateCertificate, m => m.NotNullable(true));
            Property(x => x.Content, m => m.Type(NHibernateUtil.BinaryBlob));
            Property(x => x.ReceiptDate);
            ManyToOne(x => x.RplRequest, m =>
            {
                // Reads the request from the primary-key column. With insert and update turned
                // off, this link is persisted only through Id.
                m.Column("Id");
                m.Unique(true);
                m.Access(Accessor.NoSetter);
                m.NotNullable(true);
                m.Insert(false);
                m.Update(false);
            });
            // Not marked non-nullable, so CollectiveId may hold null.
            ManyToOne(x => x.Collective, m =>
            {
                m.Column("CollectiveId");
                m.Access(Accessor.NoSetter);
            });
        }
    }
}
