using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
  /// <summary>
  /// Интерфейс загрузчика ответных сообщений для регламентных работ.
  /// </summary>
  public interface IRcResponseLoader
  {
    /// <summary>
    /// Обработать ответ.
    /// </summary>
    /// <param name="response">Ответ на регламентную работу.</param>
    /// <returns>Тело ответа на RC-запрос для регламентной работы.</returns>
    string Process(RcResponse response);
  }
}
