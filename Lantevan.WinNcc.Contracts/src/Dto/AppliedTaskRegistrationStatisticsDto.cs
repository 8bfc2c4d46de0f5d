using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Статистика по привилегированным назначениям, учатсвующим в регистрации.
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class AppliedTaskRegistrationStatisticsDto
    {
        /// <summary>
        /// Количество регистраций на разных узлах для наборов привилегированных назначений для каждого пользователя.
        /// Ключ - признак принадлежности привилегированного назначения к заранее определенному набору привилегированных назначений.
        /// Значение - количество регистраций на разных узлах для привилегированных назначений в определенном наборе.
        /// </summary>
        public IDictionary<AppliedTaskRegistrationPropertyName, int> AppliedTaskPropertyRegistrationsCount
        {
            // Read-only view of the serialized field. The dictionary can be filled, but never
            // replaced.
            get
            {
                return appliedTaskPropertyRegistrationsCount;
            }
        }

        /// <summary>
        /// Вычисленные для привилегированных назначений значения для отображения в UI.
        /// </summary>
        [DataMember]
        private readonly IDictionary<AppliedTaskRegistrationPropertyName, int> appliedTaskPropertyRegistrationsCount = new Dictionary<AppliedTaskRegistrationPropertyName, int>();
    }
}
