using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
   /// <summary>
   /// Предоставляет базовый функционал для верификаторов нарушений целостности
   /// </summary>
   public class BaseInconsistencyVerifier : IImportInconsistencyVerifier
   {
      /// <summary>
      /// Контейнер распарсенных import файлов
      /// </summary>
      private readonly ParsedImportFileContainer parsedImportFileContainer;

      /// <summary>
      /// Инициализирует новый экземпляр <see cref="BaseInconsistencyVerifier"/> для верификации нарушений целостности
      /// </summary>
      /// <param name="parsedImportFileContainer"> Контейнер распарсенных import файлов </param>
      public BaseInconsistencyVerifier(ParsedImportFileContainer parsedImportFileContainer)
      {
         this.parsedImportFileContainer = parsedImportFileContainer;
      }

      #region IImportInconsistencyVerifier Members

      /// <inheritdoc cref="IImportInconsistencyVerifier.Verify" />
      public virtual IEnumerable<ImportErrorDescription> Verify()
      {
         // The base returns no errors; subclasses override this and use the protected helpers
         // below.
         return Enumerable.Empty<ImportErrorDescription>();
      }

      #endregion

      /// <summary>
      /// Возвращает значение контента ParsedImportFile
      /// </summary>
      /// <param name="fileType">Тип import файла</param>
      /// <returns>Значение контента файла</returns>
      protected byte[] GetFileContent(ImportFileType fileType)
      {
         // Stays null when the container holds no file of this type; callers must handle null.
         byte[] content = null;

         ParsedImportFile parsedImportFile;

         if (this.parsedImportFileContainer.TryGetValue(fileType, out parsedImportFile))
         {
            content = parsedImportFile.Content;
         }

         return content;
      }

      /// <summary>
      /// Создает <see cref="ImportErrorDescription"/> на основе переданных параметров
      /// </summary>
      /// <param name="inconsistencyError"> Нарушения целостности </param>
      /// <param name="objectIdName"> Имя свойства объекта, в котором хранится значение идентификатора объекта </param>
      /// <param name="objectType"> Тип объекта </param>
      /// <param name="record"> Строка с данными объекта из импорт-файла </param>
      /// <returns> <see cref="ImportErrorDescription"/> </returns>
      protected ImportErrorDescription CreateImportErrorDescription(ImportErrorType inconsistencyError, string objectIdName, DomainModel objectType, string record)
      {
         // ObjectData holds one pair: the name of the identifier field and the raw record value.
         return new ImportErrorDescription(inconsistencyError, objectType)
         {
            ObjectData = new Dictionary<string, string>
                            {
                               {objectIdName, record}
                            }
         };
      }

      /// <summary>
      /// Получает значения для записей из файла
      /// </summary>
      /// <param name="fileType">Тип import файла</param>
      /// <returns>Значения записей файла</returns>
      protected List<Dictionary<string, string>> GetLinesFromFile(ImportFileType fileType)
      {
         // A missing file gives an empty list rather than null, so callers can enumerate it
         // directly.
         IEnumerable<Dictionary<string, string>> linesFromFile = Enumerable.Empty<Dictionary<string, string>>();

         ParsedImportFile file = this.GetParsedImportFile(fileType);
         if (file != null)
         {
            linesFromFile = file.GetAllLines();
         }

         return linesFromFile.ToList();
      }

      /// <summary>
      /// Получает распарсенный файл
      /// </summary>
      /// <param name="fileType">Тип файла</param>
      /// <returns>Распарсенный файл</returns>
      protected ParsedImportFile GetParsedImportFile(ImportFileType fileType)
      {
         ParsedImportFile file;
         // The TryGetValue result is ignored; file is null when no file of this type exists.
         this.parsedImportFileContainer.TryGetValue(fileType, out file);
         return file;
      }      
   }
}
