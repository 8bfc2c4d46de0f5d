/*
 * Maps the User entity onto the [Ncc].[User] table as a joined subclass using NHibernate's by-code
 * mapping, so each User row joins its base row through the ID column. Scalar properties are
 * required columns, and two of them are named explicitly. Child rows are one-to-many bags keyed by
 * user columns, and main collectives form a many-to-many set through a link table. Deleting a User
 * runs a stored procedure.
 */
namespace Lantevan.WinNcc.Edm
{
	using System.Linq;

	using global::NHibernate;
	using global::NHibernate.Cfg.MappingSchema;
	using global::NHibernate.Driver;
	using global::NHibernate.Dialect;
	using global::NHibernate.Mapping.ByCode;
	using global::NHibernate.Mapping.ByCode.Conformist;
	using global::NHibernate.Type;
	using Lantevan.WinNcc.Edm;
	public class UserMap : JoinedSubclassMapping<User> 
	{
		public UserMap()
		{		
			this.Table(@"[Ncc].[User]");
			this.Key(x => 
			{ 
				x.Column("ID"); 
			}
			);
			this.Property<string>(x=>x.Name, map =>
			{ 
				map.NotNullable(true);
			}
			);
			this.Property<int>(x=>x.InnerNetworkIdentifier, map =>
			{ 
				map.NotNullable(true);
			}
			);
			this.Property<bool>(x=>x.IssueCertificate, map =>
			{ 
				map.NotNullable(true);
			}
			);
			this.Property<bool>(x=>x.AdministratorAuthority, map =>
			{ 
				// The property name differs from its column, so the column is named here.
				map.Column("RegistrationPointAdministratorAuthority");
				map.NotNullable(true);
			}
			);
			this.Property<int>(x=>x.KeyDiskStatusID, map =>
			{ 
				map.Column("KeyDiskStatusID");
				map.NotNullable(true);
			}
			);
			this.Bag<UserAlias>(x=>x.UserAliases, colmap =>
			{  
				colmap.Key(k => k.Column("UserID"));
				// With field access, NHibernate reads and writes the backing field directly
				// instead of going through the property.
				colmap.Access(Accessor.Field);
				// DeleteOrphans means an alias removed from the bag is deleted, not merely
				// unlinked.
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans); 
			},
			map =>
			{ 
				map.OneToMany(); 
			}
			);
			this.Bag<UserDivisionRegistration>(x=>x.DivisionRegistrations, colmap =>
			{  
				colmap.Key(x => x.Column("UserID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans); 
				colmap.Access(Accessor.Field); 
			},
			map =>
			{ 
				map.OneToMany(); 
			}
			);
			this.Bag<UserDivisionLink>(x=>x.UserDivisionLinks, colmap =>
			{  
				colmap.Key(x => x.Column("UserID"));
				// With no DeleteOrphans here, removing a link from the bag does not delete its
				// row.
				colmap.Cascade(Cascade.All); 
				colmap.Access(Accessor.Field); 
			},
			map =>
			{ 
				map.OneToMany(); 
			}
			);
			// UsersLink is mapped in two bags, one keyed by User1ID and one by User2ID, so a link
			// can be reached from either user.
			this.Bag<UsersLink>(x=>x.LinksByFirstUserId, colmap =>
			{  
				colmap.Key(x => x.Column("User1ID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans); 
				colmap.Access(Accessor.Field); 
			},
			map =>
			{ 
				map.OneToMany(); 
			}
			);
			this.Bag<UsersLink>(x=>x.LinksBySecondUserId, colmap =>
			{  
				colmap.Key(x => x.Column("User2ID"));
				colmap.Cascade(Cascade.All | Cascade.DeleteOrphans); 
				colmap.Access(Accessor.Field); 
			},
			map =>
			{ 
				map.OneToMany(); 
			}
			);
			this.Set<Collective>(x=>x.MainCollectivesInternal, colmap =>
			{  
				colmap.Key(key => key.Column("UserID"));
				colmap.Table("[Ncc].[UserMainCollective]");
				colmap.Cascade(Cascade.All); 
				// Inverse(false) makes this side write the [Ncc].[UserMainCollective] rows.
				colmap.Inverse(false); 
				colmap.Access(Accessor.Field); 
			},
			map =>
			{ 
				map.ManyToMany(manymap =>
				{ 
					manymap.Class(typeof(Collective));
					manymap.Column("CollectiveID");
				}
				); 
			}
			);
			// This replaces NHibernate's generated DELETE, and the single ? receives the entity's
			// identifier.
			this.SqlDelete("exec [Ncc].[usp_User_Delete2] ?");
		}
	}
}
