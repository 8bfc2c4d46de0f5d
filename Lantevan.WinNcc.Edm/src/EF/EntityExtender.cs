using System.Data.Entity.Core.Objects.DataClasses;

using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm.EF
{
    /// <summary>
    /// Статический класс для расширения функционала <see cref="EntityObject"/>.
    /// </summary>
    public static class EntityExtender
    {
        /// <summary>
        /// Имя параметра для <see cref="EntityExtender"/>.
        /// </summary>
        const string EntityParameterName = "entity";

        /// <summary>
        /// Определяет можно ли загрузить свойство объекта из соответствующего контекста.
        /// </summary>
        /// <param name="entity">Объект, для загрузки свойства которого надо произвести проверку.</param>
        /// <returns>True, если можно загрузить свойство объекта. False – в обратном случае.</returns>
        public static bool CanLoad(this EntityObject entity)
        {
            // A null argument throws instead of returning false.
            if (entity == null)
            {
                throw new System.ArgumentNullException(EntityParameterName, Resources.EntityIsNullMessageExceptionMessage);
            }
            // Only Unchanged or Modified entities are attached with a store row, so only those can
            // load related data. New, deleted and detached entities return false.
            return entity.EntityState != System.Data.Entity.EntityState.Added
                && entity.EntityState != System.Data.Entity.EntityState.Deleted
                && entity.EntityState != System.Data.Entity.EntityState.Detached;
        }
    }
}
