/*
 * Tells NHibernate how to load and save AppliedTaskRegistration rows: an assigned identifier, two
 * field-backed values, links to a network node and an applied task, an owned list of property
 * rows, and a set of network nodes kept in a join table. Inserts go through a stored procedure
 * instead of generated SQL.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    using global::NHibernate;
    using global::NHibernate.Mapping.ByCode;

    /// <summary>
    /// Maps the persistent object AppliedTaskRegistration.
    /// </summary>
    public class AppliedTaskRegistrationMap : DomainObjectMap<AppliedTaskRegistration>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppliedTaskRegistrationMap"/> class
        /// </summary>
        public AppliedTaskRegistrationMap()
        {
            this.Table(GetAssignedIdTableName());

            #region Identifier - id
            // Identifier - id
            this.Id(x => x.Id, AssignedIdMapper);
            #endregion

            #region PermissionLevel - permissionLevel
            // PermissionLevel - permissionLevel
            this.Property(x => x.PermissionLevel, map => map.Access(Accessor.Field));
            #endregion

            #region SpecialSymbol - specialSymbol
            // SpecialSymbol - specialSymbol
            this.Property(x => x.SpecialSymbol, map => map.Access(Accessor.Field));
            #endregion

            #region NetworkNode - networkNodeId
            this.ManyToOne(x => x.NetworkNode, map => map.Column("NetworkNodeID"));
            #endregion

            #region AppliedTask - appliedTask
            this.ManyToOne(x => x.AppliedTask, colmap => colmap.Column("AppliedTaskID"));
            #endregion

            #region Properties - properties
            this.Bag(
                x => x.Properties,
                colmap =>
                {
                    // This is the same column the property map uses for its
                    // AppliedTaskRegistration reference, so both sides read one foreign key.
                    colmap.Key(x => x.Column("AppliedTaskRegistrationId"));
                    // The property has no setter, so NHibernate fills the collection through its
                    // backing field.
                    colmap.Access(Accessor.NoSetter);
                    // Saving or deleting a registration does the same to its properties, and a
                    // property removed from the list is deleted.
                    colmap.Cascade(Cascade.All | Cascade.DeleteOrphans);
                },
                map => map.OneToMany());
            #endregion

            #region PolicyManagerManagedNetworkNodes
            this.Set(x => x.PolicyManagerManagedNetworkNodes, colmap =>
            {
                colmap.Table("[Ncc].[PolicyManagerManagedNetworkNodes]");
                colmap.Access(Accessor.Field);
                // This side owns the join rows: adding or removing a node inserts or deletes a
                // join row, while the NetworkNode records themselves are left untouched.
                colmap.Inverse(false);
                colmap.Cascade(Cascade.None);
                colmap.Key(x => x.Column("AppliedTaskRegistrationID"));
            }, map => map.ManyToMany(manymap =>
            {
                manymap.Columns(colmap => colmap.Name("NetworkNodeID"));
                manymap.Class(typeof(NetworkNode));
            }));
            #endregion

            // The procedure's arguments are bound by position to NHibernate's numbered parameters,
            // so adding or reordering a mapped column changes which value each @p carries.
            this.SqlInsert("exec [Ncc].[usp_NetworkNode_AppliedTask_Create] @p4, @p1, @p0, @p2, @p3");
        }
    }
}
