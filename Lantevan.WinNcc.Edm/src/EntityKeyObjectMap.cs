using Lantevan.WinNcc.Edm.NHibernate.Maps;
using NHibernate.Driver;
using NHibernate.Mapping.ByCode;
using NHibernate.Mapping.ByCode.Conformist;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.Edm
{
    public class EntityKeyObjectMap<T> : ClassMapping<T> where T : EntityKeyObject
    {
        public EntityKeyObjectMap()
            : base()
        {
            // Default key mapping to column ID without a generator; derived maps override it with
            // AssignedIdMapper.
            Id(x => x.Id, map => { map.Column("ID"); });
        }


        protected void AssignedIdMapper(IIdMapper idMapper)
        {
            idMapper.Column("ID");
            // Assigned generator: NHibernate inserts the Id already set on the object and never
            // generates one.
            idMapper.Generator(Generators.Assigned);
            // Not the unsaved value 0 of every class (SessionFactory): the id is taken on first read, so a new entity
            // is told by its ChangeStamp (or the database), as NHibernate does for an assigned id left unset.
            idMapper.UnsavedValue("undefined");
        }


        /// <summary>
        /// Настраивает отображение свойства с доступом через само свойство (способ доступа по умолчанию).
        /// </summary>
        protected static void ConfigurePropertyWithDefaultAccessor(IPropertyMapper propertyMapper)
        {
            propertyMapper.Access(Accessor.Property);
        }


        /// <summary>
        /// Table name comes from the generator for T, so mapping and key source agree.
        /// </summary>
        protected string GetAssignedIdTableName()
        {
            return EntityIdGenerator.GetTableName<T>();
        }
    }
}
