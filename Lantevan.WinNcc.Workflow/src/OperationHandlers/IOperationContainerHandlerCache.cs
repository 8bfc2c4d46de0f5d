using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Представляет кеш обработчиков-контейнеров команд.
    /// </summary>
    public interface IOperationContainerHandlerCache : IEnumerable<KeyValuePair<Guid, OperationResult>>
    {
        /// <summary>
        /// Добавляет данные в кеш.
        /// </summary>
        /// <param name="id">Идентификатор хранимых данных.</param>
        /// <param name="value">Хранимое значение.</param>
        void Add(Guid id, OperationResult value);

        /// <summary>
        /// Возвращает данные из кеша по их идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор хранимых данных.</param>
        /// <returns>Хранимое значение.</returns>
        OperationResult Get(Guid id);
    }
}
