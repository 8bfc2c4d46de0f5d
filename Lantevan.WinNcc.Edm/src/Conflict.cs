using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Edm.EventDataManagement;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Конфликт.
    /// </summary>
    public class Conflict : DomainObject, INccEntity2
    {
        /// <summary>
        /// The value is set only by the constructor and never changes afterwards.
        /// </summary>
        private readonly string properties;

        internal Conflict(ConflictType conflictType, string properties)
            : this()
        {
            this.ConflictType = conflictType;
            this.properties = properties;
        }

        /// <summary>
        /// Конструктор для создания прокси.
        /// </summary>
        protected Conflict()
        {
            this.EntityStateEntry = new EntityStateEntry();
            // The participant set starts empty, so proxies and new conflicts never expose null.
            this.Participants = new HashSet<NetworkObject>();
        }

        /// <summary>
        /// Тип конфликта.
        /// </summary>
        public virtual ConflictType ConflictType { get; protected set; }

        /// <summary>
        /// Параметры конфликта.
        /// </summary>
        public virtual string Properties { get { return this.properties; } }

        /// <summary>
        /// Участники конфликта.
        /// </summary>
        public virtual ISet<NetworkObject> Participants { get; protected set; }

        /// <summary>
        /// Состояние объекта.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Добавляет участника к конфликту.
        /// </summary>
        /// <param name="participant">Добавляемый участник.</param>
        public virtual void AddParticipant(NetworkObject participant)
        {
            // Null and duplicate participants are ignored without an error.
            if (participant == null || this.Participants.Contains(participant))
                return;

            this.Participants.Add(participant);
        }

        /// <summary>
        /// Удаляет участника из конфликта.
        /// </summary>
        /// <param name="participant">Удаляемый участник.</param>
        /// <param name="repository">Репозиторий словарей.</param>
        public virtual void RemoveParticipant(NetworkObject participant, IEntityRepository repository)
        {
            if (participant == null || !this.Participants.Contains(participant))
                return;

            this.Participants.Remove(participant);

            // A conflict that is not network-wide is deleted once its last participant is removed;
            // network-wide conflicts remain even with no participants.
            if (!this.ConflictType.IsForAllNetwork && !this.Participants.Any())
            {
                repository.Delete(this);
            }
        }
    }
}
