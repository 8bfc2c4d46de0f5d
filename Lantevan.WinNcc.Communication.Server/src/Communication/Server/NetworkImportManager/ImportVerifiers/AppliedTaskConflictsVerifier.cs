/*
 * Checks the applied-task import file against the network node file and yields conflict errors
 * lazily, so nothing runs until the result is enumerated. A missing applied-task file gives no
 * errors. Otherwise the file must contain a row whose Id_App is "0004", and some NetworkNode row's
 * Ident_2 must equal that row's Id_NO.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
   /// <summary>
   /// Верификатор конфликтных данных. Проверяет применение задачи УКС
   /// </summary>
   public class AppliedTaskConflictsVerifier : IImportConflictVerifier
   {
      /// <summary>
      /// Контейнер распарсенных import файлов
      /// </summary>
      private readonly ParsedImportFileContainer parsedImportFileContainer;

      /// <summary>
      /// Инициализирует новый экземпляр <see cref="AppliedTaskConflictsVerifier"/> 
      /// для верификации конфликтных данных импорта. Проверяет применение задачи УКС
      /// </summary>
      /// <param name="parsedImportFileContainer"> Контейнер распарсенных import файлов </param>
      public AppliedTaskConflictsVerifier(ParsedImportFileContainer parsedImportFileContainer)
      {
         // No null check, so a null container fails only when Verify is enumerated.
         this.parsedImportFileContainer = parsedImportFileContainer;
      }

      #region IImportConflictVerifier Members

      /// <inheritdoc cref="IImportConflictVerifier.Verify" />
      public IEnumerable<ImportErrorDescription> Verify()
      {
         ParsedImportFile appliedTaskFile;

         if (!this.parsedImportFileContainer.TryGetValue(ImportFileType.BanClir, out appliedTaskFile))
         {
            yield break;
         }

         // Materialized once so the emptiness check and the search below do not each re-read the
         // file.
         List<Dictionary<string, string>> parsedAppliedTaskFile = appliedTaskFile.GetAllLines().ToList();

         if (!parsedAppliedTaskFile.Any())
         {
            // No yield break here, so an empty file also fails the search below and yields two
            // errors: this one, then ConflictNccData.
            yield return new ImportErrorDescription(ImportErrorType.ConflictAppliedTasksData);
         }

         Dictionary<string, string> appliedTaskNcc = parsedAppliedTaskFile.FirstOrDefault(item => item["Id_App"] == "0004");

         if (appliedTaskNcc == null)
         {
            yield return new ImportErrorDescription(ImportErrorType.ConflictNccData);

            yield break;
         }

         ParsedImportFile tasksFile;

         // Without the node file the Id_NO cannot be matched, so no error is reported.
         if (!this.parsedImportFileContainer.TryGetValue(ImportFileType.NetworkNode, out tasksFile))
         {
            yield break;
         }

         if (!tasksFile.GetAllLines().Any(item => item["Ident_2"] == appliedTaskNcc["Id_NO"]))
         {
            yield return new ImportErrorDescription(ImportErrorType.ConflictNccData);
         }
      }

      #endregion
   }
}
