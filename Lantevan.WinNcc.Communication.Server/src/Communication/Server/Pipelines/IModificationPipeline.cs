using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
  /// <summary>
  /// Интерфейс конвейера по обработке запросов на модификацию БД.
  /// </summary>
  public interface IModificationPipeline
  {
    /// <summary>
    /// Обработать все запросы на изменение постоянных данных
    /// </summary>
    /// <param name="request">Запрос на изменение данных</param>
    /// <param name="sessionId">Id сессии используемой аутентификации клиентом.</param>
    IEnumerable<int> Process(BatchRequest<ModificationQuery> request, Guid sessionId);
  }
}
