using Lantevan.WinNcc.Journals.Properties;
namespace Lantevan.WinNcc.Journals.AuditLogging
{
     ///<summary>
     /// Константы
     ///</summary>
    public static class AuditEventsLoggerConsts
    {
        /// <summary>
        /// Отображаемое значения свойства "Сеть"
        /// </summary>
        public static readonly string OwnNetworkDescription = Resources.OwnNetwork;
        /// <summary>
        /// Имя отображаемой модели от лица которой отображается событие
        /// </summary>
        public static readonly string SystemEventName = Resources.SystemEvent;
    }
}
