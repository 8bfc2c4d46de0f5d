using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Определяет тип связывания с узлами сети новосозданных узлов рабочих станций
    /// </summary>
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum NewlyCreatedWorkstationsLinkage
    {
        /// <summary>
        /// Связывать с всеми терминальными группами
        /// </summary>
        [EnumMember]
        LinkToAllNodes = 0,

        /// <summary>
        /// Свзывать только с группами узлов, которые в иерархии узлов
        /// находятся на одном уровне с координатором
        /// </summary>
        [EnumMember]
        LinkToSiblings = 1,

        /// <summary>
        /// Связывать только с координатором
        /// </summary>
        [EnumMember]
        LinkToCoordinator = 2
    }
}
