using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    /// <summary>
    /// Представляет функциональность, задействованную при обработке конфликтов. 
    /// </summary>
    public interface IConflictManager : IDisposable
    {
        /// <summary>
        /// Выполняет проверку объектов на предмет конфликтов.
        /// </summary>
        /// <param name="conflictTypes">Типы конфликтов для проверки.</param>
        /// <param name="entities">Список объектов для проверки.</param>
        void Check(IEnumerable<ConflictTypeNumber> conflictTypes, IEnumerable<INccEntity2> entities);
    }
}
