using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
	using Core;

	/// <summary>
	/// Верификатор конфликтов вариантного файла.
	/// </summary>
	public class VariantFileConflictsVerifier : BaseInconsistencyVerifier
	{
		/// <summary>
		/// Создает экземпляр <see cref="VariantFileConflictsVerifier"/>.
		/// </summary>
		/// <param name="parsedImportFileContainer">Обрабатываемый контейнер с файлами загрузки.</param>
		public VariantFileConflictsVerifier(ParsedImportFileContainer parsedImportFileContainer)
			: base(parsedImportFileContainer)
		{ }

		/// <summary>
		/// Выполняет верификацию конфликтов вариантного файла.
		/// </summary>
		/// <returns>
		/// Перечисление <see cref="ImportErrorDescription"/>, содержащее
		/// описания найденных ошибок.
		/// </returns>
		public override IEnumerable<ImportErrorDescription> Verify()
		{
			// The result is never null; an empty list means no conflict was found.
			var errors = new List<ImportErrorDescription>();

			byte[] bytes = GetFileContent(ImportFileType.Variant);
			// A missing variant file, or one shorter than four bytes, yields no error. Only
			// content of at least four bytes is checked by VariantHelper.IsValid.
			if (bytes != null && bytes.Length >= 4 && !VariantHelper.IsValid(bytes))
			{
				errors.Add(CreateImportErrorDescription(ImportErrorType.InconsistentVariant,
					"Variant", DomainModel.None, string.Empty));
			}

			return errors;
		}
	}
}
