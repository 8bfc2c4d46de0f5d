#region Using Directives

using Lantevan.WinNcc.Contracts.Validation;

#endregion

namespace Lantevan.WinNcc.ModelContracts
{
    /// <summary>
    /// Интерфейс построения контекста по проверке возможности регистрации вычислительной задачи.
    /// </summary>
    public interface IAppliedTaskRegistrationValidationContextBuilder
    {
        /// <summary>
        /// Метод генерации нового контекста по проверке возможности регистрации вычислительной задачи.
        /// </summary>
        /// <param name="clientService">Клиентский сервис.</param>
        /// <param name="nodeId">Идентификатор радиостанции.</param>
        /// <returns>Контекст по проверке возможности регистрации вычислительной задачи.</returns>
        AppliedTaskRegistrationValidationContext BuildContext(IClientService clientService, int nodeId);
    }
}
