namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Threading;

    /// <summary>Менеджер отмен</summary>
    public class CancellationManager : ICancellationManager
    {
        /// <summary> Источник токенов отмены </summary>
        private CancellationTokenSource tokenSource;

        /// <summary> Идентификатор запроса создавшего токен </summary>
        private Guid creatorRequestId;

        /// <summary>Создает токен отмены</summary>
        /// <param name="requestId">Идентификатор запроса</param>
        /// <returns>Токен отмены</returns>
        public CancellationToken CreateToken(Guid requestId)
        {
            // Only one request is tracked. A new call replaces the previous source, whose token
            // can no longer be cancelled through this manager.
            creatorRequestId = requestId;
            tokenSource = new CancellationTokenSource();
            return tokenSource.Token;
        }

        /// <summary>Освобождает токен отмены</summary>
        public void ReleaseToken()
        {
            creatorRequestId = Guid.Empty;
            // After release, Cancel throws until the next CreateToken.
            tokenSource = null;
        }

        /// <summary>Отменяет операцию связанную запросом переданным в параметрах</summary>
        /// <param name="requestId">Идентификатор запроса</param>
        public void Cancel(Guid requestId)
        {
            if (tokenSource == null)
            {
                throw new InvalidOperationException();
            }

            // An id that does not match is ignored silently, so an older request cannot cancel a
            // newer one.
            if (creatorRequestId == requestId)
            {
                tokenSource.Cancel();
            }
        }
    }
}
