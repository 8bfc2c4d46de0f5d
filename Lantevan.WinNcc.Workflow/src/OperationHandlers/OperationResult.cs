using System;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Результат выполненной операции.
    /// </summary>
    public class OperationResult
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="OperationResult"/>.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="type">Тип объекта операции.</param>
        public OperationResult(int id, Type type)
        {
            // Id is the entity's database Id; the cache key is the operation's Guid.
            this.Id = id;
            this.Type = type;
        }

        /// <summary>
        /// Идентификатор.
        /// </summary>
        public int Id { get; private set; }

        /// <summary>
        /// Тип объекта операции.
        /// </summary>
        public Type Type { get; private set; }
    }
}
