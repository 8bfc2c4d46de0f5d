using System.Collections.Generic;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Представляет обработчик конфликтов.
    /// </summary>
    public interface IConflictHandler
    {
        /// <summary>
        /// Выполняет проверку объектов на предмет возникновния конлфиктов.
        /// </summary>
        /// <param name="entities">Объекты, участвующие в операции проверки.</param>
        void Check(IEnumerable<INccEntity2> entities = null);
    }
}
