using System;

using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Любая операция.
    /// Представляет общие функции и свойства для групп команд.  
    /// </summary>
    public interface IAction : IDisposable
    {
        /// <summary>
        /// Выполняет действие применительно к коллекции объектов.
        /// </summary>
        /// <param name="entities">Идентификаторы объектов, над которыми выполняется действие.</param>
        /// <param name ="actionParameter">Параметры выполнения действия.</param>
        void Run(ActionParameter actionParameter, params EntityKeyObject[] entities);
    }
}
