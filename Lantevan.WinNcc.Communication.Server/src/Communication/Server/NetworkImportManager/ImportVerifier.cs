using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Journals;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
   /// <summary>
   /// Проверяет данные импорта сети
   /// </summary>
   public class ImportVerifier : IDisposable
   {
      /// <summary>
      /// Журнал конвертов
      /// </summary>
      private readonly IEnvelopeLogger envelopeLogger;

      /// <summary>
      /// Номер сети
      /// </summary>
      private readonly int ownNetworkNumber;

      /// <summary>
      /// Репозиторий
      /// </summary>
      private readonly IEntityRepository repository;

      /// <summary>
      /// Инизиализиует новый экземпляр класса <see cref="ImportVerifier"/> для проверки данных импорта сети
      /// </summary>
      /// <param name="repository"> Репозиторий </param>
      /// <param name="envelopeLogger"> Журнал конвертов </param>
      public ImportVerifier(IEntityRepository repository, IEnvelopeLogger envelopeLogger)
      {
         if (repository == null)
         {
            throw new ArgumentNullException("repository");
         }

         if (envelopeLogger == null)
         {
            throw new ArgumentNullException("envelopeLogger");
         }

         this.repository = repository;
         this.envelopeLogger = envelopeLogger;
         // The own network number is read once here and later passed to the license check; a null
         // own network would throw here.
         this.ownNetworkNumber = repository.GetOwnNetwork().Number;
      }

      /// <summary>
      /// Выполняет проверку и возвращает результаты;
      /// сохраняет <see cref="ImportStatus"/>;
      /// сохраняет в контент очередей концессий (если в импорте есть ошибки)
      /// </summary>
      /// <param name="trustedNetworkNumber"> Номер сети </param>
      /// <returns> Результаты проверки </returns>
      public IEnumerable<ImportErrorDescription> Verify(int trustedNetworkNumber)
      {
         // An empty list, not null, is returned when the trusted network has no import content.
         List<ImportErrorDescription> errors = new List<ImportErrorDescription>();
         ImportContent importContent = this.repository.GetImportContent(trustedNetworkNumber);

         if (importContent == null)
         {
            return errors;
         }

         ParsedImportFileContainer parsedImportFileContainer = new ParsedImportFileContainer(importContent.ImportFiles);

         // Every conflict verifier runs and all its errors are collected; none stops the others.
         foreach (IImportConflictVerifier verifier in this.GetConflictVerifiers(parsedImportFileContainer))
         {
            errors.AddRange(verifier.Verify());
         }

         // On conflicts the import status is saved before the envelope is marked as failed, and
         // the integrity checks are skipped, so the caller sees only conflict errors.
         if (errors.Any())
         {
            this.SetImportStatus(trustedNetworkNumber, ImportStatus.ErrorData);
            this.SetErrorEnvelopeEventStatus(trustedNetworkNumber, importContent);

            return errors;
         }

         // Integrity errors are returned but change neither the import status nor the envelope.
         foreach (IImportInconsistencyVerifier verifier in this.GetInconsistencyVerifiers(parsedImportFileContainer, trustedNetworkNumber))
         {
            errors.AddRange(verifier.Verify());
         }

         return errors;
      }

      /// <summary>
      /// Проверяет контент на наличие конфликтных данных
      /// </summary>
      /// <param name="importFiles">Файлы импорта</param>
      /// <returns>Есть конфликтный данные или нет</returns>
      public bool HasConflictData(IList<ImportFile> importFiles)
      {
         // A null file list counts as conflicting, so the import is refused rather than passed.
         if (importFiles == null)
         {
            return true;
         }

         ParsedImportFileContainer parsedImportFileContainer = new ParsedImportFileContainer(importFiles);
         // Any stops at the first verifier that reports an error, and each lazy verifier stops at
         // its first yielded error.
         bool hasConflictData = this.GetConflictVerifiers(parsedImportFileContainer).Any(conflictVerifier => conflictVerifier.Verify().Any());

         return hasConflictData;
      }

      /// <summary>
      /// Проверяет наличие ссылок на несуществующие объекты
      /// </summary>
      /// <param name="importFiles"> Файлы импорта сети </param>
      /// <param name="trustedNetworkNumber"> Номер сети </param>
      /// <returns> Результаты проверки </returns>
      public IEnumerable<ImportErrorDescription> VerifyInconsistentData(IEnumerable<ImportFile> importFiles, int trustedNetworkNumber)
      {
         if (importFiles == null)
         {
            // Unlike Verify, a null list gives a null result, not an empty one, so callers must
            // check for null.
            return null;
         }

         ParsedImportFileContainer parsedImportFileContainer = new ParsedImportFileContainer(importFiles);
         List<ImportErrorDescription> errors = new List<ImportErrorDescription>();

         foreach (IImportInconsistencyVerifier verifier in this.GetInconsistencyVerifiers(parsedImportFileContainer, trustedNetworkNumber))
         {
            errors.AddRange(verifier.Verify());
         }

         return errors;
      }

      #region IDisposable Members

      /// <inheritdoc cref="IDisposable.Dispose" />
      public void Dispose()
      {
         // The verifier owns the repository passed in and disposes it here, so the caller must not
         // use the repository after Dispose.
         if (this.repository != null)
         {
            this.repository.Dispose();
         }
      }

      #endregion

      /// <summary>
      /// Возвращает массив верификаторов конфликтов
      /// </summary>
      /// <param name="parsedImportFileContainer"> Контейнер распарсенных import файлов </param>
      /// <returns> Верификаторы конфликтов </returns>
      private IEnumerable<IImportConflictVerifier> GetConflictVerifiers(ParsedImportFileContainer parsedImportFileContainer)
      {
         return
            new IImportConflictVerifier[]
               {
                  new AppliedTaskConflictsVerifier(parsedImportFileContainer),
                  new GatewayConflictsVerifier(parsedImportFileContainer),
                  new NetworkNodeConflictsVerifier(parsedImportFileContainer)
               };
      }

      /// <summary>
      /// Возвращает массив верификаторов нарушений целостности
      /// </summary>
      /// <param name="parsedImportFileContainer"> Контейнер распарсенных import файлов </param>
      /// <param name="trustedNetworkNumber"> Номер сети </param>
      /// <returns> Верификаторы нарушений целостности </returns>
      private IEnumerable<IImportInconsistencyVerifier> GetInconsistencyVerifiers(ParsedImportFileContainer parsedImportFileContainer, int trustedNetworkNumber)
      {
         return new IImportInconsistencyVerifier[]
                 {
                    new NetworkObjectInconsistencyVerifier(parsedImportFileContainer),
                    new LicenseFileInconsistencyVerifier(parsedImportFileContainer, this.ownNetworkNumber, trustedNetworkNumber),
                    new VariantFileConflictsVerifier(parsedImportFileContainer)
                 };
      }

      /// <summary>
      /// Устанавливает статус конверта в сконвертированной сети в состояние <see cref="EnvelopeEventStatus.ErrorData"/>
      /// </summary>
      /// <param name="trustedNetworkNumber">Номер сети</param>
      /// <param name="importContent">Содержимое импорта</param>
      private void SetErrorEnvelopeEventStatus(int trustedNetworkNumber, ImportContent importContent)
      {
         NetworkNode node = this.repository.GetNodeWithNccTask(trustedNetworkNumber);

         // The status is updated only when both a node with the task and an envelope name exist;
         // otherwise nothing is logged.
         if (node != null && !string.IsNullOrEmpty(importContent.EnvelopeName))
         {
            this.envelopeLogger.UpdateEnvelopeStatus(importContent.EnvelopeName, EnvelopeEventStatus.ErrorData, node);
         }
      }

      /// <summary>
      /// Устанавливает статус импорта
      /// </summary>
      /// <param name="trustedNetworkNumber">Номер сети</param>
      /// <param name="status"> Статус импорта </param>
      private void SetImportStatus(int trustedNetworkNumber, ImportStatus status)
      {
         Network network = this.repository.GetNetworkByNumber(trustedNetworkNumber);
         if (network != null)
         {
            Import import = network.Import;

            // An import record is created when the network has none, so the status always has
            // somewhere to go.
            if (import == null)
            {
               network.Import = new Import();
            }

            network.Import.SetImportStatus(status, this.repository);
         }

         // Save runs even when the network is not found.
         this.repository.Save();
      }
   }
}
