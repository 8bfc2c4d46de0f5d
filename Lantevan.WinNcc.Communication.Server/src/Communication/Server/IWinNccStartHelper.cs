using System;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Интерфейс для проверок перед запуском WinNcc.
    /// </summary>
    public interface IWinNccStartHelper : IDisposable
    {
        /// <summary>
        /// Проверка состояния БД до запуска WinNcc
        /// </summary>       
        void CheckDbStateBeforeStart();
    }
}
