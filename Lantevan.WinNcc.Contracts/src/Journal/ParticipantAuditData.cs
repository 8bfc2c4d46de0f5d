using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Contracts.Journal
{
    /// <remarks>
    /// В связи с тем, что требования к журналированию может быть трудно рассчитать
    /// и предусмотреть соответствующий полями в классах, созданы классы аудита
    /// для передачи дополнительных данных. 
    /// можно переделать на не структуру с присвоением значений при создании,
    /// однако мы имеем хорошую защиту при обмене данными
    /// </remarks>
    public struct ParticipantAuditData
    {
        /// <summary>
        /// Fields are readonly and set only in the constructor, so a copy cannot be changed after
        /// creation; a default instance has null strings and the default DomainModel.
        /// </summary>
        private readonly string identifier;
        private readonly string name;
        /// <summary>
        /// Null when the participant has no network number.
        /// </summary>
        private readonly int? networkNumber;
        private readonly DomainModel objectType;

        /// <summary>
        /// Note the argument order: name comes before identifier.
        /// </summary>
        public ParticipantAuditData(string name, string identifier, int? networkNumber, DomainModel objectType)
        {
            this.name = name;
            this.identifier = identifier;
            this.networkNumber = networkNumber;
            this.objectType = objectType;
        }

        public string Identifier
        {
            get { return identifier; }
        }

        public string Name
        {
            get { return name; }
        }

        public int? NetworkNumber
        {
            get { return networkNumber; }
        }

        public DomainModel ObjectType
        {
            get { return objectType; }
        }
    }
}
