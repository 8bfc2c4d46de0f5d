using System.Runtime.Serialization;

namespace Lantevan.WinNcc.EventHandling.Common.EventData
{
    /// <summary>
    /// Информации о том, что когда в отзывной пакет была добавлена информация из доверенной сети
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class DnsOrWinsWasServerAddedFromTrustedNetwork : BaseEventData
    {
    }
}
