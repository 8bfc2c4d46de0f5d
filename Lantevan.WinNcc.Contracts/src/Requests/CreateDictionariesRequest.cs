using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос на создание справочников и ключей для сетевых узлов с указанными идентификаторами.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateDictionariesRequest : BatchRequest<int>
    {
    }
}
