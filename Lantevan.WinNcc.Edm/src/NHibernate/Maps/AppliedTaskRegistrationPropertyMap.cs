/*
 * Maps AppliedTaskRegistrationProperty rows, each a name and value belonging to one registration.
 * The owning registration's map cascades saves and orphan deletes to these rows through the same
 * foreign key.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Maps
{
    using global::NHibernate;
    using global::NHibernate.Mapping.ByCode;

    /// <summary>
    /// Maps the persistent object AppliedTaskRegistrationProperty.
    /// </summary>
    public class AppliedTaskRegistrationPropertyMap : DomainObjectMap<AppliedTaskRegistrationProperty>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppliedTaskRegistrationPropertyMap"/> class
        /// </summary>
        public AppliedTaskRegistrationPropertyMap()
        {
            this.Table(GetAssignedIdTableName());

            #region Identifier - id
            // Identifier - id
            this.Id(x => x.Id, AssignedIdMapper);
            #endregion

            #region Name - name
            // Name - name
            this.Property(
                x => x.Name,
                colmap =>
                {
                    colmap.Access(Accessor.Field);
                    // The name is written as an integer code into
                    // AppliedTaskRegistrationPropertyNameId, so the field's value must convert to
                    // Int32.
                    colmap.Type(NHibernateUtil.Int32);
                    colmap.Column("AppliedTaskRegistrationPropertyNameId");
                });
            #endregion

            #region Value - value
            // Value - value
            this.Property(x => x.Value, colmap =>
            {
                colmap.Column("Value");
                // Loaded values go into the backing field because the property exposes no setter.
                colmap.Access(Accessor.NoSetter);
            });
            #endregion

            #region AppliedTaskRegistration - AppliedTaskRegistrationId
            // This must stay on the column that the registration's bag uses as its key, or the two
            // sides would track different foreign keys.
            this.ManyToOne(x => x.AppliedTaskRegistration, colmap => colmap.Column("AppliedTaskRegistrationId"));
            #endregion
        }
    }
}
