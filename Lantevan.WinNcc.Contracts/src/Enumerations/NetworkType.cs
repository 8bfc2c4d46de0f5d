using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// тип ViPNet-сети
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum NetworkType:int
	{
        /// сеть доступа
		[EnumMember]
		NonHierarchical=0,
        /// головная сеть
		[EnumMember]
		Main=1,
        /// зависимая сеть
		[EnumMember]
		Dependent=2
	}
}
