namespace Lantevan.WinNcc.Edm
{
    using System.Data.Entity.Core.Objects.DataClasses;
    using Lantevan.WinNcc.Edm.EventDataManagement;

    /// <summary>
    /// Интерфейс, который должны реализовывать все сущности Ncc.
    /// </summary>
    public interface INccEntity2 
    {
        /// <summary>
        /// Row version of the entity, used to detect concurrent changes.
        /// </summary>
        byte[] ChangeStamp { get; }

        /// <summary>
        /// Change-tracking entry the event and state managers use to see which properties changed.
        /// </summary>
        EntityStateEntry EntityStateEntry { get; }

        int Id { get; }
    }
}
