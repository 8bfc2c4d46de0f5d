using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// Тип конфигурационного файла
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum ConfigSettingsType : int
    {
        /// Конфигурационный файл клиента ViPNet Terminal
        [EnumMember] 
        ViPNetTerminal = 1
    }
}
