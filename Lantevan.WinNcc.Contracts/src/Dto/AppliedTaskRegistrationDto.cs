using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Регистрация приложения в задании.
    /// </summary>
    [DtoDomainType(DomainType = DomainModel.AppliedTaskRegistration)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    public class AppliedTaskRegistrationDto : BaseDto
    {
        /// <summary>
        /// The dictionary is created here so that a newly built DTO never has a null property map.
        /// </summary>
        public AppliedTaskRegistrationDto()
        {
            AdditionalProperties = new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>();
        }

        /// <summary>
        /// Дополнительные свойства МЭ.
        /// </summary>
        [DataMember]
        public IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> AdditionalProperties { get; set; }

        /// <summary>
        /// Зарегистрированное приложение.
        /// </summary>
        [DataMember]
        public AppliedTaskDto AppliedTask  { get; set; }

        /// <summary>
        /// Id зарегистрированного приложения.
        /// </summary>
        [DataMember]
        public int AppliedTaskId { get; set; }

        /// <summary>
        /// Id МЭ.
        /// </summary>
        [DataMember]
        public int NetworkNodeId { get; set; }

        /// <summary>
        /// Уровень доступа для МЭ (только для 3й версии).
        /// </summary>
        [DataMember]
        public char? PermissionLevel { get; set; }

        /// <summary>
        /// Особый символ (только для 3й версии).
        /// </summary>
        [DataMember]
        public char? SpecialSymbol { get; set; }
    }
}
