namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Threading;

    /// <summary>
    /// Представляет менеджер токенов отмены действия сервиса по recover.
    /// </summary>
    public interface ICancellationManager
    {
        /// <summary>
        /// Создает новый токен отмены.
        /// </summary>
        /// <param name="requestId"> Идентификатор запроса в ВФАЙЛ. </param>
        /// <returns> Токен отмены для создаваемого запроса. </returns>
        CancellationToken CreateToken(Guid requestId);

        /// <summary>
        /// Освобождает текущий токен. В дальнейшем действие отмены не будет доступно.
        /// </summary>
        void ReleaseToken();

        /// <summary>
        /// Отмена действия процедуры по запросу recover с указанным идентификатором.
        /// </summary>
        /// <param name="requestId"> Идентификатор запроса в ВФАЙЛ. </param>
        void Cancel(Guid requestId);
    }
}
