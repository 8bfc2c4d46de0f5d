namespace Lantevan.WinNcc.Edm
{
    using System.Data.Entity.Core.Objects.DataClasses;

    /// <summary>
    /// Интерфейс, который должны реализовывать все сущности Ncc.
    /// </summary>
    public interface INccEntity : IEntityWithKey, IEntityWithChangeTracker, IEntityWithRelationships
    {
        /// <summary>
        /// Row version of the entity, used to detect concurrent changes.
        /// </summary>
        byte[] ChangeStamp { get; }

        /// <summary>
        /// Database key, as opposed to InnerNetworkIdentifier.
        /// </summary>
        int Id { get; }
    }
}
