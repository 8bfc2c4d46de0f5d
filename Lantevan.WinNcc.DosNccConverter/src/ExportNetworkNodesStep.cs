using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Шаг конвертации выгруженные объекты
	/// </summary>
	[TempExportConvertionDescription("AboutNetworkInteraction", "AboutNetworkInteraction")]
	internal class ExportNetworkNodesStep : BaseConvertingStep
	{
		/// <summary>
		/// Путь к программе DosNccConverter
		/// </summary>
		private readonly string dosNccPath;

		/// <summary>
		/// Выражение для сопоставления строки для работы с файлом UNXXXXXXXX.TXT
		/// </summary>
		private readonly Regex unLinePatterRegex = new Regex(@"(?<Name_UG>.+)\s+(?<Id_UG>[0-9a-fA-F]{8})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<Type_NO>[AaGgSs]{1})", RegexOptions.Compiled);

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="winNccConnectionString">Строка подключения к серверу ViPNet Network Control Center</param>
		/// <param name="licenseContainer">Контейнер лицензии</param>
		/// <param name="localCache">Локальный кэш для хранения справочных данных</param>
		/// <param name="dosNccPath">Путь к каталогу с программой DosNccConverter</param>
		public ExportNetworkNodesStep(
			string winNccConnectionString,
			ILicenseContainer licenseContainer,
			ILocalCache localCache,
			string dosNccPath)
			: base(winNccConnectionString, licenseContainer, localCache)
		{
			this.dosNccPath = dosNccPath;
		}

		/// <summary>
		/// Выполняет работу шага
		/// </summary>
		public override void DoWork()
		{
			var exportDirectoryPath = GetExportDirectoryPath();

			// If the tool left no Export folder next to it, there is nothing to convert and the
			// step ends without any message.
			if (!Directory.Exists(exportDirectoryPath))
			{
				return;
			}

			//читаем данные из файлов
			var exportDatas = ReadData(exportDirectoryPath);

			//заполняем в БД
			Process(exportDatas);
		}

		/// <summary>
		/// Добавляет узлы в список экспортированных объектов
		/// </summary>
		/// <param name="newNodeIdentifiers">Список идентификаторов связанных узлов</param>
		/// <param name="trustedNetwork"> Доверенная сеть</param>
		/// <param name="repository">Источник данных</param>
		private void AddNodesToExport(List<int> newNodeIdentifiers, Network trustedNetwork, IEntityRepository repository)
		{
			var nodes = GetNodes(newNodeIdentifiers, repository);

			foreach (var node in nodes)
			{
				try
				{
					trustedNetwork.AddToExport(repository, node, false);
					
					var logMessage = string.Format(
						Resources.AddedNodeToExport,
						node.Name,
						node.ViPNetIdentifier,
						trustedNetwork.Number);

					WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Add,
						ConverterMessageType.Information, logMessage));

				}
				catch (Exception ex)
				{

					var logMessage = string.Format(
						Resources.AddNodeToExportError,
						node.InnerNetworkIdentifier,
						trustedNetwork.Number);

					WinNccLogger.WriteError(ex, logMessage, "Converter");
					//пишем в лог конвертера
					WriteErrorMessage(logMessage, ConverterObjectType.NetworkObject);
				}
			}
		}

		/// <summary>
		/// Добавляет выгруженные объекты для доверенной сети
		/// </summary>
		/// <param name="exportData">Данные об экспортированных объектах для доверенной сети</param>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <param name="repository">источник данных</param>
		private void AddObjectsToExport(ExportData exportData, Network trustedNetwork, IEntityRepository repository)
		{
			//добавляем узлы
			var newNodeIdentifiers = exportData.GetNodesInnerNetworkIdentifiers();

			AddNodesToExport(newNodeIdentifiers, trustedNetwork, repository);

			//добавляем пользователей и кустеры
			var newCollectiveTypeIdentifiers = exportData.GetTypeCollectiveIdentifiers();
			AddUsersAndDivisionsToNetworkExport(newCollectiveTypeIdentifiers, trustedNetwork, repository);
		}

		/// <summary>
		/// Добавляет пользователей и кустеры в экспортированные объекты
		/// </summary>
		/// <param name="newCollectiveTypeIdentifiers">идентификаторы записей "пользователи"/"кустеры"</param>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <param name="repository">Источник данных</param>
		private void AddUsersAndDivisionsToNetworkExport(
			IEnumerable<int> newCollectiveTypeIdentifiers,
			Network trustedNetwork,
			IEntityRepository repository)
		{
			var users = GetUsersAndGroups(newCollectiveTypeIdentifiers, repository);

			foreach (var usersOrDivision in users)
			{
				try
				{
					//для кустера добавляем пользователей
					if (usersOrDivision.IsType<Division>())
					{
						var division = (Division)usersOrDivision.Self;
						AddUsersFromDivisionToExport(division, trustedNetwork, repository);
					}
					else
					{
						//для пользователя добавляем его
						var user = (User)usersOrDivision.Self;

						trustedNetwork.AddToExport(repository, user, false);
						var logMessage = string.Format(
							Resources.AddedUserToExport,
							user.Name,
							trustedNetwork.Number);

						WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Add,
							ConverterMessageType.Information, logMessage));
					}
				}
				catch (Exception ex)
				{

					var logMessage = string.Format(
						Resources.AddNetworkObjectToExportError,
						trustedNetwork.Number,
						usersOrDivision.CollectiveTypeIdentifier,
						trustedNetwork.Number);

					WinNccLogger.WriteError(ex, logMessage, "Converter");

					//пишем в лог конвертера
					WriteErrorMessage(logMessage, ConverterObjectType.NetworkObject);
				}
			}
		}

		/// <summary>
		/// Добавляет пользователей кустера для доверенной сети на экспорт
		/// </summary>
		/// <param name="division">Кустер</param>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <param name="repository">источник данных</param>
		private void AddUsersFromDivisionToExport(Division division, Network trustedNetwork, IEntityRepository repository)
		{
			// An error on one user stops the rest of this group's users; it is caught and logged
			// by the caller for the whole group.
			foreach (var user in division.RegisteredUsers)
			{
				trustedNetwork.AddToExport(repository, user, false);

				var logMessage = string.Format(
					Resources.AddedUserToExport,
					user.Name,
					trustedNetwork.Number);

				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Add,
					ConverterMessageType.Information, logMessage));
			}
		}

		/// <summary>
		/// Получает путь на каталог с выгруженными данными для доверенных сетей
		/// </summary>
		/// <returns>Путь к каталогу с выгруженнными данными для доверенных сетей</returns>
		private string GetExportDirectoryPath()
		{
			// The Export folder is looked up next to the path given as dosNccPath, that is, in its
			// parent directory.
			var parentDirectory = Directory.GetParent(dosNccPath);
			return Path.Combine(parentDirectory.FullName, "Export");
		}

		/// <summary>
		/// Получает список узлов по внутренним идентификаторам
		/// </summary>
		/// <param name="newNodeIdentifiers">Список внутренних идентификаторов узлов связи</param>
		/// <param name="repository">Источник данных</param>
		/// <returns>Список объектов</returns>
		private List<NetworkNode> GetNodes(List<int> newNodeIdentifiers, IEntityRepository repository)
		{
			var query = new QueryObject(DomainModel.NetworkNode, false, false);
			query.Filters.AddProperty(
				"InnerNetworkIdentifier",
				newNodeIdentifiers,
				FilterOperator.In);
			// Only nodes of the own network are looked up; ids in the file refer to objects
			// registered in the own network.
			query.Filters["Network"] = LocalCache.GetOwnNetwork().Id;

			var nodes = repository.GetEntityObjectsByQuery<NetworkNode>(query).ToList();
			return nodes;
		}

		/// <summary>
		/// Получает путь к рабочему файлу UN
		/// </summary>
		/// <param name="exportPathForNetwork">Путь к каталогу с выгруженнными данными для доверенных сетей</param>
		/// <returns>Путь к рабочему файлу UN</returns>
		private string GetUnFilePath(string exportPathForNetwork)
		{
			// The list file is named after the own network's number, not the trusted one, so every
			// trusted network folder is expected to hold a file with the same name.
			var fileName = string.Format("UN{0}.TXT", LocalCache.GetOwnNetwork().Number);
			return Path.Combine(exportPathForNetwork, fileName);
		}

		/// <summary>
		/// Получает список пользователей и кустеров с указанными идентификаторами записей
		/// </summary>
		/// <param name="newCollectiveTypeIdentifiers">Список записей "пользователи"/"кустеры"</param>
		/// <param name="repository">Источник данных</param>
		/// <returns>Список пользователей и кустеров</returns>
		private List<LinkableNetworkObject> GetUsersAndGroups(IEnumerable<int> newCollectiveTypeIdentifiers, IEntityRepository repository)
		{
			var query = new QueryObject(DomainModel.LinkableNetworkObject, false, false);
			query.Filters.AddProperty(
				"CollectiveTypeIdentifier",
				newCollectiveTypeIdentifiers,
				FilterOperator.In);

			// As with nodes, the lookup is restricted to objects of the own network.
			query.Filters["Network"] = LocalCache.GetOwnNetwork().Id;

			var users = repository.GetEntityObjectsByQuery<LinkableNetworkObject>(query).ToList();

			return users;
		}

		/// <summary>
		/// Разбирает содержимое строки и на основании его заполняет полученными данными список данных для доверенной сети
		/// </summary>
		/// <param name="row">Строка</param>
		/// <param name="exportData">Данные для доверенной сети</param>
		private void ParseAndFillExportData(string row, ExportData exportData)
		{
			// A row must end with a group id of 8 hex digits, a node id of 8 hex digits and one
			// type letter A, G or S, separated by whitespace; everything before them is taken as
			// the name, which may itself contain spaces. Rows that do not match are logged as
			// warnings and skipped.
			var match = unLinePatterRegex.Match(row);
			if (!match.Success)
			{
				WinNccLogger.WriteWarning("Не удалось разобрать строку: " + row, "Converter");
				return;
			}

			var nodeIdentifier = ReadNodeIdentifier(match);
			var typeCollectiveIdentifier = ReadTypeCollectiveIdentifier(match);
			exportData.Add(nodeIdentifier, typeCollectiveIdentifier);
		}

		/// <summary>
		/// Разбирает строку и возвращает данные об экспортированных узлах для доверенной сети
		/// </summary>
		/// <param name="trustedNetworkNumber">Номер доверенной сети</param>
		/// <param name="fileStream">Файл с данными об экспорте</param>
		/// <returns>Данные об экспорте для доверенной сети</returns>
		private ExportData ParseLine(int trustedNetworkNumber, FileStream fileStream)
		{
			var exportData = new ExportData(trustedNetworkNumber);
			// The file is decoded with code page 866 because the list is written by the DOS tool.
			using (var reader = new StreamReader(fileStream, Encoding.GetEncoding(866)))
			{
				string row;

				// The loop stops at the first empty line as well as at end of file, so rows after
				// a blank line are never read.
				while (!string.IsNullOrEmpty(row = reader.ReadLine()))
				{
					ParseAndFillExportData(row, exportData);
				}
			}

			return exportData;
		}

		/// <summary>
		/// Заполняет информацию о выгруженных объектах
		/// </summary>
		/// <param name="exportDatas">Данные об экспорте для доверенных сетей</param>
		private void Process(List<ExportData> exportDatas)
		{
			foreach (var exportData in exportDatas)
			{
				// Catching here lets the remaining trusted networks be processed after one of them
				// fails.
				try
				{
					ProcessNetwork(exportData);
				}
				catch (Exception exception)
				{
					var logMessage = string.Format(
						Resources.ChangeExportedObjectsListForNetwork,
						exportData.TrustedNetworkNumber);

					WinNccLogger.WriteError(exception, logMessage, "Converter");

					WriteErrorMessage(logMessage, ConverterObjectType.Network);
				}
			}
		}

		/// <summary>
		/// Заполняет информацию об экспрортированных объектах
		/// </summary>
		/// <param name="exportData">Данные об объектах, для которых устанавливается право на экспорт к доверенной сети</param>
		private void ProcessNetwork(ExportData exportData)
		{
			// Each trusted network is processed in its own transaction, so a failure in one
			// network does not roll back the others.
			using (var transactionSession = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
			{
				using (var repository = RepositoryFactory.CreateWithoutEvents())
				{
					var trustedNetwork = LocalCache.GetNetwork(exportData.TrustedNetworkNumber);
					// A trusted network number that is not in the local cache is skipped silently;
					// returning before Complete leaves the transaction uncommitted.
					if (trustedNetwork == null)
					{
						return;
					}

					// Errors for single nodes or users are caught and logged inside, so the
					// transaction is still completed with the objects that succeeded.
					AddObjectsToExport(exportData, trustedNetwork, repository);

					// Without this call the transaction is not committed when it is disposed.
					transactionSession.Complete();
				}
			}
		}

		/// <summary>
		/// Читает данных об экспортированных из файлов
		/// </summary>
		/// <param name="exportDirectory"> Каталог с выгруженными данными</param>
		/// <returns>Список данных об экспортированных для доверенных сетей</returns>
		private List<ExportData> ReadData(string exportDirectory)
		{
			var exportDatas = new List<ExportData>();

			// Any error while enumerating or reading stops reading the remaining folders, but the
			// lists already read are still returned and processed.
			try
			{
				//поочередно обрабатываем файлы для сетей
				foreach (var exportPathForNetwork in Directory.EnumerateDirectories(exportDirectory))
				{
					var exportData = ReadExportData(exportPathForNetwork);
					if (exportData == null)
					{
						continue;
					}

					exportDatas.Add(exportData);
				}
			}
			catch (Exception exception)
			{
				string logMessage = Resources.ErrorChangeExportedObjectsList;

				WinNccLogger.WriteError(
					exception,
					"Не удалось считать информацию об экспортированных узлах",
					"Converter");

				WriteErrorMessage(logMessage, ConverterObjectType.Network);
			}

			return exportDatas;
		}

		/// <summary>
		/// Считывает информацию об экспортированных объектах для доверенных сетей
		/// </summary>
		/// <param name="exportPathForNetwork">Каталог с выгружными данным</param>
		/// <returns>Данные об экспорте объектов доверенной сети</returns>
		private ExportData ReadExportData(string exportPathForNetwork)
		{
			int trustedNetworkNumber;

			//используем в качестве имени каталога номер доверенной сети
			var directoryInfo = new DirectoryInfo(exportPathForNetwork);
			// Only subdirectories whose name parses as an integer are treated as trusted network
			// folders; that number becomes the trusted network number, and other folders are
			// skipped without a log entry.
			if (!int.TryParse(directoryInfo.Name, out trustedNetworkNumber))
			{
				return null;
			}

			var unFilePath = GetUnFilePath(exportPathForNetwork);
			if (!File.Exists(unFilePath))
			{
				return null;
			}

			//читаем данные об экспорте объектов из файла
			using (var fileStream = new FileStream(unFilePath, FileMode.Open))
			{
				return ParseLine(trustedNetworkNumber, fileStream);
			}
		}

		/// <summary>
		/// Получить идентификатор записи объекта типа КИ из результата разбора
		/// </summary>
		/// <param name="match">Результат разбора записи о выгрузке объекта</param>
		/// <returns>Идетификатор записи объекта в ЦР</returns>
		private int ReadNodeIdentifier(Match match)
		{
			var innerNetworkIdentifier = match.Groups["Id_NO"].Value.Trim();
			var nodeIdentifier = DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier);
			return nodeIdentifier;
		}

		/// <summary>
		/// Получить идентификатор записи объекта типа коллективный объект связи из результата разбора
		/// </summary>
		/// <param name="match">Результат разбора записи о выгрузке объекта</param>
		/// <returns>Идетификатор записи объекта в ЦР</returns>
		private int ReadTypeCollectiveIdentifier(Match match)
		{
			var innerNetworkIdentifier = match.Groups["Id_UG"].Value.Trim();
			var typeCollectiveIdentifier = DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(innerNetworkIdentifier);
			return typeCollectiveIdentifier;
		}

		/// <summary>
		/// Записывает сообщение об ошибке в лог конвертера
		/// </summary>
		/// <param name="errorMessage">Сообщение об ошибке</param>
		/// <param name="objectType">Тип объекта в ошибке</param>
		private void WriteErrorMessage(string errorMessage, ConverterObjectType objectType)
		{
			WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Add,
				ConverterMessageType.Error,
				objectType,
				string.Empty,
				errorMessage));
		}

		/// <summary>
		/// Данные, извлеченные из файлов UN для доверенной сети
		/// </summary>
		private class ExportData
		{
			public ExportData(int trustedNetworkNumber)
			{
				TrustedNetworkNumber = trustedNetworkNumber;
				NodeTypeCollectives = new Dictionary<int, List<int>>();
			}

			/// <summary>
			/// Внутренние номера выгружаемых узлов и записей для коллективов
			/// </summary>
			public Dictionary<int, List<int>> NodeTypeCollectives { get; set; }

			/// <summary>
			/// Номер доверенной сети
			/// </summary>
			public int TrustedNetworkNumber { get; set; }

			/// <summary>
			/// Добавляет узел для экспорта к доверенной сети и запись о типе
			/// </summary>
			public void Add(int nodeIdentifier, int typeCollectiveIdentifier)
			{
				// The same node may appear on several rows; its group ids are collected in one
				// list, so duplicates within that list are kept.
				if (!NodeTypeCollectives.ContainsKey(nodeIdentifier))
				{
					NodeTypeCollectives.Add(nodeIdentifier, new List<int>());
				}

				NodeTypeCollectives[nodeIdentifier].Add(typeCollectiveIdentifier);
			}

			/// <summary>
			/// Возвращает внутренние номера узлов, для которых есть связанные объекты типа "кустер"/"пользователь"
			/// </summary>
			public List<int> GetNodesInnerNetworkIdentifiers()
			{
				// Every node added through Add has at least one group id, so in practice this
				// returns all collected node ids.
				return NodeTypeCollectives.Where(x => x.Value.Any()).Select(x => x.Key).ToList();
			}

			/// <summary>
			/// Возвращает список записей для объеденений/пользователей
			/// </summary>
			public List<int> GetTypeCollectiveIdentifiers()
			{
				// Group ids are flattened across all nodes without removing duplicates; the query
				// filters by value, so a repeated id does not fetch an object twice.
				return NodeTypeCollectives.SelectMany(x => x.Value).ToList();
			}
		}
	}
}
