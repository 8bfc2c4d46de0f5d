using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Определяет контракт для получения дополнительных параметров View
    /// </summary>
    public interface IOptionalParametersView
    {
        /// <summary>
        /// Вернуть дополнительные параметры
        /// </summary>
        /// <returns></returns>
        ActionParameter GetOptionalParameters();
    }
}
