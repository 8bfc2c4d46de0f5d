using System.Runtime.Serialization;

namespace Lantevan.WinNcc.EventHandling.Common.EventData
{
    /// <summary>
    /// Представляет информацию об остановке сервера.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class ServiceStopedEventData : BaseEventData
    {
    }
}
