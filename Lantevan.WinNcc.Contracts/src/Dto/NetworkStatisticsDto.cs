namespace Lantevan.WinNcc.Contracts.Dto
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Определяет статистику сети.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class NetworkStatisticsDto
    {
        /// <summary>
        /// The field, not the property, carries the DataMember, so the serializer writes it
        /// directly and a deserialized instance skips this initializer; the dictionary may then
        /// hold whatever the sender had, including null.
        /// </summary>
        [DataMember]
        private IDictionary<int, int> appliedTaskRegistrationsCount = new Dictionary<int, int>();

        /// <summary>
        /// Gets or sets количество координаторов в сети.
        /// </summary>
        [DataMember]
        public int CoordinatorsCount { get; set; }

        /// <summary>
        /// Gets or sets количество абонентов в сети.
        /// </summary>
        [DataMember]
        public int EndpointCount { get; set; }

        /// <summary>
        /// Gets or sets количество подразделений в сети.
        /// </summary>
        [DataMember]
        public int DivisionsCount { get; set; }

        /// <summary>
        /// Gets or sets количество групп в сети.
        /// </summary>
        [DataMember]
        public int NetworkGroupsCount { get; set; }

        /// <summary>
        /// Gets or sets словарь "Номер - количество регистрируемых задач с таким номером.
        /// </summary>
        public IDictionary<int, int> AppliedTaskRegistrationsCount
        {
            get
            {
                return this.appliedTaskRegistrationsCount;
            }

            // Accepts null; callers reading AppliedTaskRegistrationsCount after a null assignment
            // get null rather than an empty dictionary.
            set
            {
                this.appliedTaskRegistrationsCount = value;
            }
        }

        /// <summary>
        /// Gets or sets количество туннелей в сети.
        /// </summary>
        [DataMember]
        public int TunnelsCount { get; set; }

        /// <summary>
        /// Gets or sets количество пользователей в сети.
        /// </summary>
        [DataMember]
        public int UsersCount { get; set; }

        /// <summary>
        /// Gets or sets количество пользователей на узлах в сети.
        /// </summary>
        [DataMember]
        public int UsersOnNodesCount { get; set; }

        /// <summary>
        /// Gets or sets Количество рабочих станций в сети.
        /// </summary>
        [DataMember]
        public int WorkstationsCount { get; set; }
    }
}
