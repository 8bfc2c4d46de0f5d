using System.Runtime.Serialization;

using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    /// <summary>
    /// Метаданные фильтра по типам событий аудита.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class AuditEventTypesMetadata : GenericMetadata<AuditEventType[]>
    {
    }
}
