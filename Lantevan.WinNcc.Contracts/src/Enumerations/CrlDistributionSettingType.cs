using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Параметры публикации списка отозванных сертификатов по ГОСТ2012
    /// </summary>
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum CrlDistributionSettingType : int
    {
        /// <summary>
        /// Не распространять
        /// </summary>
        [EnumMember] 
        DoNotDistribute = 1,
        /// <summary>
        /// Распространять немедленно
        /// </summary>
        [EnumMember] 
        DistributeImmediately = 2,
        /// <summary>
        /// Распространять каждый час
        /// </summary>
        [EnumMember] 
        DistributePerHour = 3,
        /// <summary>
        /// Распространять в указанное время
        /// </summary>
        [EnumMember] 
        DistributePerTime = 4
    }
}
