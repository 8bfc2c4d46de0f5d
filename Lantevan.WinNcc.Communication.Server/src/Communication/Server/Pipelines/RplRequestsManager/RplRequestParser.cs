using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  /// <summary>
  /// Парсер RPL-запросов
  /// </summary>
  public class RplRequestParser
  {
    /// <summary>
    /// Метод обработки RPL-запроса.
    /// </summary>
    /// <param name="requestSource">Источник запроса RPL (например, протокол LDAP).</param>
    /// <param name="requestSender">Рабочая станция, сделавшая запрос.</param>
    /// <param name="repository">Репозиторий сущностей (для доступа к БД).</param>
    /// <returns>Операции, необходимые для обработки запроса RPL </returns>
    public RplRequestParserResult ProcessRequest(
      IRplRequestSource requestSource, Workstation requestSender, IEntityRepository repository)
    {
      // Only the sender is checked here; requestSource and repository are passed on unchecked.
      if (requestSender == null)
      {
        throw new ArgumentNullException("requestSender", Resources.HeRequestorCanNotBeNull);
      }

      RplRequestContent rplRequest = new RplRequestContent();
      rplRequest.Initialize(requestSource);

      // The processor type is chosen from the parsed content. Validation and the container build
      // both happen inside the processor's ProcessRequest.
      RplRequestBaseInnerProcessor processor = RplRequestInnerProcessorFactory.GetProcessor(rplRequest);

      RplRequestParserResult parserResult = processor.ProcessRequest(repository, rplRequest, requestSender);

      // Delete requests never get the certificate flag set, so it keeps its default of false.
      if (parserResult.RequestType != RplRequestType.Delete)
      {
        parserResult.CreateCertificate = this.ShouldCreateCertificate(rplRequest);
      }
      return parserResult;
    }

    /// <summary>
    /// Установить признак необходимости создания сертификата.
    /// </summary>
    /// <param name="rplRequest"> RPL-запрос. </param>
    private bool ShouldCreateCertificate(RplRequestContent rplRequest)
    {
      // A missing GCRT means no certificate is created.
      bool createCertificate = false;
      try
      {
        if (rplRequest.Gcrt != null)
        {
          // GCRT must be integer text. Zero gives false and any other number true: "0" gives
          // false, while "1" and "2" give true. Text such as "yes" fails to parse and is reported
          // as an RplRequestException naming the field and its value.
          createCertificate = Convert.ToBoolean(Convert.ToInt32(rplRequest.Gcrt));
        }
      }
      catch (Exception)
      {
        throw new RplRequestException(
          string.Format(Resources.FailedToParseValueOfField, "GCRT", rplRequest.Gcrt));
      }

      return createCertificate;
    }
  }
}
