using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// DNS-зона DNS-сегмента.
    /// </summary>
    public class DnsZone : DomainObject<DnsZone>, INccEntity2
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsZone"/>.
        /// </summary>
        public DnsZone()
        {
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Получает или задает DNS-сегмент, которому принадлежит зона.
        /// </summary>
        public virtual DnsSegment DnsSegment { get; set; }

        /// <summary>
        /// Текущее состояние объекта для системы регистрации событий.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Получает или задает имя зоны.
        /// </summary>
        public virtual string Name { get; set; }
    }
}
