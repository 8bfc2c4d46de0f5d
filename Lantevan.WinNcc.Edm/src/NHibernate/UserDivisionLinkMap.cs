/*
 * Maps the link between a user and a division for NHibernate, with an assigned id and the two ends
 * as many-to-one references. Inserts, updates and deletes all go through stored procedures rather
 * than generated SQL.
 */
using System;
using NHibernate;
using NHibernate.Mapping.ByCode;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Edm.NHibernate
{
    /// <summary>
    /// Отображение класса UserDivisionLink
    /// </summary>
    public class UserDivisionLinkMap : DomainObjectMap<UserDivisionLink>
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="UserDivisionLinkMap"/>.
        /// </summary>
        public UserDivisionLinkMap()
        {
            Table(GetAssignedIdTableName());
            Id(x => x.Id, AssignedIdMapper);
    
            // NHibernate never writes UpdateDateTime on insert or update, so the database must
            // supply it and the value in memory only reflects what was loaded.
            Property(x => x.UpdateDateTime, map => { map.NotNullable(true); map.Update(false); map.Insert(false); });
    
            ManyToOne(x => x.User, map => map.Column("UserID"));
            ManyToOne(x => x.Division, map => map.Column("DivisionID"));
            // The field is read and written directly and stored as an Int32 in the
            // ObjectLinkStateId column.
            Property(x => x.LinkStatus, map => { map.Column("ObjectLinkStateId"); map.Access(Accessor.Field); map.Type(NHibernateUtil.Int32); });

            // The @pN positions follow the order in which NHibernate binds the mapped columns, so
            // adding or reordering mapped properties changes which value each procedure argument
            // receives.
            SqlInsert("exec [Ncc].[usp_User_Division_Link_Create] @p2, @p0, @p1, @p3");
            SqlUpdate("exec [Ncc].[usp_User_Division_Link_Update] @p3, @p1, @p4, @p2, @p0");
            SqlDelete("exec [Ncc].[usp_User_Division_Link_Delete] ?");
        }
    }
}
