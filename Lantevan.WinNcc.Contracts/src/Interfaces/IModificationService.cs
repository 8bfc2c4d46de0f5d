using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта операций модификации данных.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru", SessionMode = SessionMode.Required)]
    public interface IModificationService
    {
        /// <summary>
        /// Выполнить проверку необходимости создания или владельца БД
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CheckExistenceOfOwnNetwork();

        /// <summary>
        /// Выполнить операцию модификации данных, определяемую параметром
        /// <paramref name="request"/>.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        [OperationContract(IsOneWay = true)]
        void Execute(BaseRequest request);
    }
}
