using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Результат обработки RPL запроса
  /// </summary>
  public class RplRequestParserResult
  {
    /// <summary>
    /// Требуется ли создавать сертификат.
    /// </summary>
    public bool CreateCertificate
    {
      // False unless the parser sets it. It is never set for DelUser.
      get;
      set;
    }

    /// <summary>
    /// Операции, необходимые для обработки RPL запроса.
    /// </summary>
    public IOperationContainer OperationContainer
    {
      // The operations are kept in the order the processor added them, with retrievals ahead of
      // the operations that reference their Ids.
      get;
      set;
    }

    /// <summary>
    /// Тип обработанного RPL запроса.
    /// </summary>
    public RplRequestType RequestType
    {
      // The parser uses this value to decide whether to compute CreateCertificate.
      get;
      set;
    }
  }
}
