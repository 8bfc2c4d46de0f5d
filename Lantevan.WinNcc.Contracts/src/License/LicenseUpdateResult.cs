using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.License
{
    /// <summary>
    /// This is a single-member message contract. The same flag is reused for both install and check
    /// results, as the doc comment explains.
    /// </summary>
    [MessageContract]
    public class LicenseUpdateResult
    {
        /// <summary>Для установки лицензии: <value>true</value> - лицензия успешно установлена, 
        /// <value>false</value> - лицензия не установлена из-за ошибки. Для проверки лицензии: 
        /// <value>true</value> - лицензия верна, <value>false</value> - есть расхождения.</summary>
        [MessageBodyMember(Order = 1)]
        public bool Success { get; set; }
    }
}
