namespace Lantevan.WinNcc.Core
{
    using System;

    /// <summary>
    /// Представляет сервер глобального времени в домене ВФАЙЛ.
    /// </summary>
    /// <remarks> Все вызовы должны происходить синхронно. </remarks>
    public interface ITimeServer
    {
        /// <summary>
        /// Возвращает текущее глобальное время.
        /// </summary>
        DateTime Now { get; }
    }

}
