/*
 * Applies node parameters from .VAR files. The constructor scans one directory for files whose
 * names hold two groups of four hex digits before the extension. DoWork reads each file and parses
 * it into pairs of an identifier string and a character value. It then stores each value on the
 * matching network node, saving each pair through its own repository, so a failure on one node
 * does not undo the others.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;


namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Конвертер файлов вариантов.
	/// </summary>
	[TempExportConvertionDescription("OnOptionsForNetworkNodes", "AboutParametersOfNodes")]
	internal class VariantsConverter : BaseConvertingStep
	{
		/// <summary>
		/// Accepts names such as "00120034.VAR" or "00120034.var".
		/// </summary>
		private const string FilePattern = "(?<Network1Number>[0-9a-fA-F]{4})(?<Network2Number>[0-9a-fA-F]{4})(?<Dot>[.]{1})(?<Var>[VARvar]{3})";
		private const string SearchFilePattern = "*.VAR";

		/// <summary>
		/// Holds full paths, so the same file is never queued twice.
		/// </summary>
		private readonly ISet<string> fileNames = new HashSet<string>();

		public VariantsConverter(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache, string filePath)
			: base(winNccConnectionString, licenseContainer, localCache)
		{
			// The directory is scanned once here, so files added later are not picked up; a
			// missing directory makes the constructor throw DirectoryNotFoundException.
			FindVarFile(filePath);
		}

		public override void DoWork()
		{
			foreach (var fileName in fileNames)
			{
				var bytes = File.ReadAllBytes(fileName);

				// Files shorter than four bytes, or rejected by VariantHelper, are skipped without
				// any message.
				if (!(bytes.Length >= 4 && VariantHelper.IsValid(bytes)))
					continue;

				var parsedVariant = VariantHelper.ParseVariant(bytes);
				foreach (var variation in parsedVariant)
				{
					WriteRecordToDb(variation);
				}
			}
		}

		/// <summary>
		/// Ищет файл с именем вида Xx...VAR.
		/// </summary>
		/// <param name="directoryPath">Папка с файлами.</param>
		private void FindVarFile(string directoryPath)
		{
			var regex = new Regex(FilePattern, RegexOptions.Compiled);
			var fileDirectoryInfo = new DirectoryInfo(directoryPath);

			foreach (var file in fileDirectoryInfo.GetFiles(SearchFilePattern, SearchOption.TopDirectoryOnly))
			{
				if (regex.IsMatch(file.Name))
					AddVarFile(file);
			}
		}

		/// <summary>
		/// Добавляет файл(для последующей обработки) информации по параметрам узла во множество зарегистрированных файлов.
		/// </summary>
		/// <param name="fileInfo">Информация о файле.</param>
		private void AddVarFile(FileInfo fileInfo)
		{
			var fileName = fileInfo.FullName;
			// Guards against a file removed between the directory listing and this call.
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
				fileNames.Add(fileName);
		}

		/// <summary>
		/// Записывает информацию о параметрах конкретного узла сети.
		/// </summary>
		/// <param name="varData">Информация о параметрах конкретного узла сети.</param>
		private void WriteRecordToDb(KeyValuePair<string, char> varData)
		{
			// The pair's key gives both the network number and the node's identifier within that
			// network.
			var networkNumber = DosNccFieldParser.GetNetworkNumberByInnerNetworkId(varData.Key);
			var objectIdentifier = DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(varData.Key);

			using (var repository = RepositoryFactory.CreateWithoutEvents())
			{
				var networkNode = repository.GetNetworkNodeByInnerNetworkId(networkNumber, objectIdentifier);
				var validationErrorMessage = ValidateNetworkNodeNotNull(networkNode, varData.Key);
				// A missing node becomes a warning, and this entry is skipped.
				if (!string.IsNullOrEmpty(validationErrorMessage))
				{
					WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Apply, ConverterMessageType.Warning,
						validationErrorMessage));
					return;
				}
				try
				{
					// Each entry is saved on its own, so earlier entries of the same file stay
					// saved if a later one fails.
					networkNode.CreateOrUpdateKeyInfo(varData.Value, repository);
					repository.Save();
				}
				catch (Exception ex)
				{
					WinNccLogger.WriteError(ex, "Import");
					WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Apply, ConverterMessageType.Error,
						String.Format(Properties.Resources.AnErrorOccurredWhileWorkingWithFileConverterOptions, ex.Message, MessageBuilder.Quote(networkNode.Name))));
				}
			}
		}
	}
}
