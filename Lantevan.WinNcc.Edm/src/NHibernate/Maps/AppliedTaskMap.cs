/*
 * Maps AppliedTask to the [Ncc].[AppliedTask] table, with its registrations held as a one-to-many
 * bag.
 */
using Lantevan.WinNcc.Contracts;
using NHibernate;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    /// <summary>
    /// Класс для настройки связи задачи с объектами БД
    /// </summary>
    public class AppliedTaskMap : DomainObjectMap<AppliedTask>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppliedTaskMap" /> class.
        /// </summary>
        public AppliedTaskMap()
        {
            this.Table("[Ncc].[AppliedTask]");
            // Code is read and written through its backing field and stored as Int32.
            this.Property(x => x.Code, map => { map.Column("Code"); map.Access(Accessor.Field); map.Type(NHibernateUtil.Int32); });
            this.Property(x => x.Priority);
            this.Property(x => x.MaxVersion);
            // DateTime2 keeps the full range and precision of DateTime.
            this.Property(x => x.ExpirationDate, map => map.Type(NHibernateUtil.DateTime2));
            this.Property(x => x.ActivationDate, map => map.Type(NHibernateUtil.DateTime2));
            this.Property(x => x.LicenseObjectId);
            this.Bag(
                x => x.Registrations,
                colmap =>
                {
                    // Each registration row refers to its task through AppliedTaskID.
                    colmap.Key(x => x.Column("AppliedTaskID"));
                    colmap.Access(Accessor.Field);
                    // Saves and deletes flow from a task to its registrations. A registration
                    // removed from the collection is deleted as an orphan.
                    colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
                },
                map => map.OneToMany());
        }
    }
}
