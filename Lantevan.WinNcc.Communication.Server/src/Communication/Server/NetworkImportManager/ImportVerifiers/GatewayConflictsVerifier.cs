using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
   /// <summary>
   /// Верификатор конфликтных данных. Проверяет соответствие файлов Gate.txt и ServerCoordNet.txt
   /// </summary>
   public class GatewayConflictsVerifier : IImportConflictVerifier
   {
      /// <summary>
      /// Контейнер распарсенных import файлов
      /// </summary>
      private readonly ParsedImportFileContainer parsedImportFileContainer;

      /// <summary>
      /// Регулярное выражение для получения номера сети и идентификатора сервера
      /// Псевдокласс:
      /// class GatewayRegex
      /// {
      ///    // Номер сети
      ///    public int Network;
      ///    // Идентификатор сервера
      ///    public int ServerId;
      /// }
      /// </summary>
      private readonly Regex regex = new Regex(@"(?s)N\s+(?<NetNumber>\d+).*?L\s+(?<ServerId>\d+)", RegexOptions.Compiled);

      /// <summary>
      /// Инициализирует новый экземпляр <see cref="GatewayConflictsVerifier"/> 
      /// для верификации конфликтных данных. Проверяет соответствие файлов Gate.txt и ServerCoordNet.txt
      /// </summary>
      /// <param name="parsedImportFileContainer"> Контейнер распарсенных import файлов </param>
      public GatewayConflictsVerifier(ParsedImportFileContainer parsedImportFileContainer)
      {
         this.parsedImportFileContainer = parsedImportFileContainer;
      }

      #region IImportConflictVerifier Members

      /// <inheritdoc cref="IImportConflictVerifier.Verify" />
      public IEnumerable<ImportErrorDescription> Verify()
      {
         ParsedImportFile gatewayFile;

         if (!this.parsedImportFileContainer.TryGetValue(ImportFileType.Gateway, out gatewayFile))
         {
            yield break;
         }

         string gatewayContent = gatewayFile.GetStreamContent();
         // A file that is only whitespace counts as invalid, the same as an empty one.
         bool emptyGatewayFile = string.IsNullOrEmpty(gatewayContent) || string.IsNullOrWhiteSpace(gatewayContent);

         if (emptyGatewayFile)
         {
            yield return new ImportErrorDescription(ImportErrorType.ConflictGatewayData);

            yield break;
         }

         Match match = this.regex.Match(gatewayContent);
         string gateCoordinatorIdentifier = string.Empty;

         // Content without the N … L pattern is not treated as an error; the check ends without a
         // result.
         if (!match.Success)
         {
            yield break;
         }

         int netNumber;
         int serverId;

         // If either number overflows int, the identifier stays empty, no Ident_2 matches it, and
         // the file is reported as invalid.
         if (int.TryParse(match.Groups["NetNumber"].Value, out netNumber)
             && int.TryParse(match.Groups["ServerId"].Value, out serverId))
         {
            // Same four-plus-four hex layout as the hashes in ImportOperationCacheData: network 5
            // and server 26 give "0005001A", compared as text with Ident_2.
            gateCoordinatorIdentifier = netNumber.ToString("X4") + serverId.ToString("X4");
         }

         ParsedImportFile serverCoordNetFile;
         if (!this.parsedImportFileContainer.TryGetValue(ImportFileType.NetworkNode, out serverCoordNetFile))
         {
            yield break;
         }

         // The gateway is valid only if ServerCoordNet lists a line whose Ident_2 matches exactly,
         // including case; the "X4" format writes upper-case digits.
         if (serverCoordNetFile.GetAllLines().Any(item => item["Ident_2"] == gateCoordinatorIdentifier))
         {
            yield break;
         }

         yield return new ImportErrorDescription(ImportErrorType.ConflictGatewayData);
      }

      #endregion
   }
}
