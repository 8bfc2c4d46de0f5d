using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Запрос на развертывание тестовой сети.
    /// </summary>
    [DataContract]
    public class InitialNetworkDeploymentRequest : BaseRequest
    {
        /// <summary>
        /// Соглашение именования для координаторов.
        /// </summary>
        [DataMember(Order = 1)]
        public string CoordinatorNameMask;

        /// <summary>
        /// Необходимость создания связи между пользователями, назначенными на связанных узлах.
        /// </summary>
        [DataMember(Order = 6)]
        public bool LinkUsersOnLinkedNodes;

        /// <summary>
        /// Количество координаторов.
        /// </summary>
        [DataMember(Order = 3)]
        public int NumberOfCoordinators;

        /// <summary>
        /// Количество рабочих мест, за каждым из которых расположен координатор.
        /// </summary>
        [DataMember(Order = 4)]
        public int NumberOfWorkstationsBehindCoordinator;

        /// <summary>
        /// Список ролей для координаторов.
        /// </summary>
        [DataMember(Order = 7)]
        public IList<AppliedTaskElement> RolesForCoordinators;

        /// <summary>
        /// Список ролей для рабочих мест.
        /// </summary>
        [DataMember(Order = 8)]
        public IList<AppliedTaskElement> RolesForWorkstations;

        /// <summary>
        /// Соглашение именования для рабочих мест.
        /// </summary>
        [DataMember(Order = 2)]
        public string WorkstationNameMask;

        /// <summary>
        /// Режим создания связей для рабочих мест.
        /// </summary>
        [DataMember(Order = 5)]
        public NewlyCreatedWorkstationsLinkage WorkstationsLinkage;

        /// <summary>
        /// Флаг необходимости генерации словарей
        /// </summary>
        [DataMember(Order = 9)]
        public bool IsGenerateDictionaries { get; set; }

        /// <summary>
        /// The lists are formatted with their default ToString, so the output shows the type name
        /// rather than the elements. All nine fields are listed after the base text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString()
                   + string.Format(
                       " CoordinatorNameMask: {0}, WorkstationNameMask: {1}, NumberOfCoordinators: {2}, NumberOfWorkstationsBehindCoordinator: {3}," +
                       " WorkstationsLinkage: {4}, LinkUsersOnLinkedNodes: {5}, RolesForCoordinators: {6}, RolesForWorkstations: {7}, IsGenerateDictionaries: {8}"
                       , CoordinatorNameMask, WorkstationNameMask, NumberOfCoordinators
                       , NumberOfWorkstationsBehindCoordinator, WorkstationsLinkage, LinkUsersOnLinkedNodes
                       , RolesForCoordinators, RolesForWorkstations, IsGenerateDictionaries);
        }
    }
}
