using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Communication.Server.Controllers;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;
using Lantevan.WinNcc.Workflow.LicenseManager;
using Unity;

namespace Lantevan.WinNcc.Server
{
	/// <summary>
	/// Обеспечивает поддержку операций над объектами.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConfigurationName = "DataService", ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false)]
	[ServiceErrorBehavior]
	public sealed class DataService : IDataService
	{
		/// <summary>
		/// Проверяет, существуют ли узлы, которые надо обработать в ходе рассылки ключей и справочников. 
		/// </summary>
		/// <returns></returns>
		public bool ExistsNodesForKeysAndDirectoriesSending()
		{
			// Like most members, this delegates to a pipeline that is resolved, used and disposed
			// within one unit of work, and is logged on failure.
			return For<RetrievePipeline>().Get(p => p.ExistsNodesForKeysAndDirectoriesSending());
		}

		/// <summary>
		/// Проверяет, имеется ли противоречие в задачах, которые назначены на координаторы и оконечные
		/// узлы.
		/// </summary>
		/// <param name="request">Запрос, в котором могут содерждаться ID оконечных узлов и координаторов,
		/// которые требуется проверить на наличие противоречий или ID групп оконечных узлов и связей между узлами,
		/// содержащих оконечные узлы и координаторы.</param>
		/// <returns>Результат проверки связей оконечных узлов и координаторов.</returns>
		public IDictionary<int, UsageCheckResult> CheckCoordinatorsOnRemoving(CheckCoordinatorAndEndpointUsagesRequest request)
		{
			return For<RetrievePipeline>().Get(p => p.CheckCoordinatorsOnRemoving(request));
		}

		/// <summary>
		/// Проверяет созданные связи на предмет превышения лицензионных ограничений.
		/// </summary>
		/// <param name="domainModel">Предметная область, для которой выполняется проверка.</param>
		/// <param name="networkId">Идентификутор сети, в которой создаются связи.</param>
		/// <returns>True или false, если проверку пройдена или не пройдена соответственно.</returns>
		public bool CheckLicenseConstraints(DomainModel domainModel, int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.CheckLicenseConstraints(domainModel, networkId));
		}

		/// <summary>
		/// Выполняет проверку того, находится ли текущее состояние модели авторизации в рамках допустимых 
		/// лицензионных ограничений.
		/// </summary>
		/// <returns>Результат проверки в виде строки.</returns>
		public string CheckLicenseObjectsExpiration()
		{
			return For<RetrievePipeline>().Get(p => p.CheckLicenseObjectsExpiration());
		}

		/// <summary>
		/// Начинает создание отчета по структуре сети.
		/// </summary>
		public void CreateNetworkStructureReport()
		{
			// The controller is created directly rather than through the locator and runs outside
			// any unit of work; exceptions are not logged here.
			var networkStructureReportGeneratorController = new NetworkStructureReportGeneratorController();
			networkStructureReportGeneratorController.Execute();
		}

		/// <summary>
		/// Фильтрует сетевые узлы и возвращает ID тех сетевых узлов, names которых содержат nameFilter.
		/// </summary>
		/// <param name="idsOfNodes">Множество ID сетевых узлов.</param>
		/// <param name="nameFilter">Если данный параметр равен null или пустой строке, всегда возвращается true.</param>
		/// <returns>ID сетевых узлов, name которых содержат nameFilter.</returns>
		public IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter)
		{
			return For<RetrievePipeline>().Get(p => p.FilterNetworkNodesByName(idsOfNodes, nameFilter));
		}

		/// <summary>
		/// Для заданной задачи возвращает ее категорию(категории), например "Координаторы" или "Оконечные узлы".
		/// </summary>
		/// <param name="appliedTaskCode">Код задачи.</param>
		/// <returns>Категорию(категории) задачи.</returns>
		public IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode)
		{
			return For<RetrievePipeline>().Get(p => p.GetAppliedTaskGroupByAppliedTaskCode(appliedTaskCode));
		}

		/// <summary>
		/// Получает количество назначенных и незначенных задач для шаблона, указанного данным сетевым узлом.
		/// </summary>
		/// <param name="networkId">ID сети.</param>
		/// <param name="nodeId">ID сетевого узла.</param>
		public AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId)
		{
			return For<RetrievePipeline>().Get(p => p.GetAppliedTaskRegistrationStatistics(networkId, nodeId));
		}

		/// <summary>
		/// Получает список задач активных профилей, которые совместимы с заданной задачей.
		/// </summary>
		/// <param name="existingAppliedTaskIds">ID назначенных задач, с которыми необходимо обеспечить совместимость.</param>
		/// <param name="templateNodeType">Категория узла.</param>
		/// <param name="saveData">Признак - сохранять данные DTO или нет.</param>
		/// <returns>Найденные задачи.</returns>
		public IEnumerable<AppliedTaskDto> GetAppliedTasksCompatibleWith(TemplateNodeType templateNodeType, IEnumerable<int> existingAppliedTaskIds, bool saveData)
		{
			// ToList forces evaluation while the registration pipeline and unit of work are still
			// open; returning the deferred sequence would enumerate after disposal, during
			// serialization.
			return For<AppliedTaskRegistrationPipeline>().Get(p => p.GetAppliedTasksFor(templateNodeType, existingAppliedTaskIds, saveData).ToList());
		}

		/// <summary>
		/// Получает участников события, фиксируемого в журнале аудита.
		/// </summary>
		/// <param name="actionRecordId">ID события, у которого необходимо получить 
		/// его участников.</param>
		/// <returns>Записи журнала аудита с заполненными полями обычного старшинства.</returns>
		public IEnumerable<EventParticipantDto> GetAuditJournalParticipants(int actionRecordId)
		{
			return For<RetrievePipeline>().Get(p => p.GetAuditJournalParticipants(actionRecordId));
		}

		/// <summary>
		/// Получает коллекцию записей журнала аудита.
		/// </summary>
		/// <returns>Найденные записи журнала аудита.</returns>
		public IEnumerable<AuditJournalDto> GetAuditJournals()
		{
			return For<RetrievePipeline>().Get(p => p.GetAuditJournals());
		}

		/// <summary>
		/// Предоставляет сведения о лицензии, использующейся системой.
		/// </summary>
		/// <param name="networkNumber">Номер сети, которую требуется включить в число имеющихся сетей 
		/// для проверки лицензионных ограничений.</param>
		/// <returns>Сведения о лицензии.</returns>
		public LicenseDto GetAvailableLicenseConstraints(int? networkNumber)
		{
			return For<LicenseController>().Get(p =>
				{
					// The network number may be null; it is passed on unchanged to the licence
					// controller.
					LicenseInfo licenseInfo = p.GetAvailableLicenseConstraints(networkNumber);
					return new LicenseDto(licenseInfo);
				});
		}

		/// <summary>
		/// Получает список задач, которые имеют возможность быть зарегистрированы на шаблоне,
		/// указанном данной задачей.
		/// </summary>
		/// <param name="appliedTaskId">ID задачи.</param>
		public IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId)
		{
			// Materialised inside the delegate for the same reason: the pipeline is disposed
			// before WCF serializes the reply.
			return For<AppliedTaskRegistrationPipeline>().Get(p => p.GetAvailableRolesToReplace(appliedTaskId).ToList());
		}

		/// <summary>
		/// Предоставляет список противоречий сетевых задач.
		/// </summary>
		/// <returns>Результат поиска задач в противоречии.</returns>
		public IEnumerable<ConflictDto> GetConflicts()
		{
			return For<RetrievePipeline>().Get(p => p.GetConflicts());
		}

		/// <summary>
		/// Предоставляет общее количество координаторов и оконечных узлов, ассоциированных с текущей сетью.
		/// </summary>
		/// <param name="networkId">Идентификатор сети, для которой выполняется определение количества координаторов и оконечных узлов</param>
		/// <returns>Число координаторов и оконечных узлов.</returns>
		public int GetCoordinatorAndEnpointCount(int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetCoordinatorAndEndpointCount(networkId));
		}

		/// <summary>
		/// Получает координаторы, назначенные на узлы в другой сети.
		/// </summary>
		/// <param name="firstNetworkId">Идентификатор одной из сетей, участвующих в обмене user-user связями.</param>
		/// <param name="secondNetworkId">Идентификатор второй сети, участвующей в обмене user-user связями.</param>
		/// <returns>Координаторы, назначенные на узлы в другой сети.</returns>
		public IEnumerable<CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetCoordinatorsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId));
		}

		/// <summary>
		/// Получает количество объектов-связей в указанных сетях для заданной предметной области.
		/// </summary>
		/// <param name="firstNetworkId">Идентификатор одной из сетей, участвующих в обмене user-user связями.</param>
		/// <param name="secondNetworkId">Идентификатор второй сети, участвующей в обмене user-user связями.</param>
		/// <param name="domainModel">Предметная область.</param>
		/// <returns>Количество объектов-связей.</returns>
		public int GetCountOfObjectLinksWithObjectsInOtherNetwork(int firstNetworkId, int secondNetworkId, DomainModel domainModel)
		{
			return For<RetrievePipeline>().Get(p =>
				{
					// Domain models without a case, for example Networks, count as zero links
					// rather than causing an error. A new model that has cross-network links needs
					// its own case.
					switch (domainModel)
					{
						case DomainModel.NetworkNode:
							return p.GetAmountOfNodeLinksWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
						// The enum member is spelled this way in DomainModel and must match it.
						case DomainModel.Coordinator:
							return p.GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(firstNetworkId, secondNetworkId);
						case DomainModel.Workstation:
							return p.GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(firstNetworkId, secondNetworkId);
						case DomainModel.User:
							return p.GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks(firstNetworkId, secondNetworkId);
						case DomainModel.Division:
							return p.GetAmountOfDivisionLinksWithUsersInOtherNetwork(firstNetworkId, secondNetworkId);
						default:
							return 0;
					}
				});
		}

		/// <summary>
		/// Получить название текущего узла базы данных.
		/// </summary>
		/// <returns>Название базы данных.</returns>
		public string GetDatabaseInstanceName()
		{
			return For<RetrievePipeline>().Get(p => p.GetDatabaseInstanceName());
		}

		/// <summary>
		/// Возвращает имя объекта по умолчанию заданного типа.
		/// </summary>
		/// <param name="objectType">Тип объекта, для которого требуется получить имя по умолчанию.</param>
		/// <returns>Имя объекта по умолчанию.</returns>
		public string GetDefaultName(DomainModel objectType)
		{
			return For<RetrievePipeline>().Get(p => p.GetDefaultName(objectType));
		}

		/// <summary>
		/// Получает подразделения, имеющие связи с пользователями, входящими в другую сеть.
		/// </summary>
		/// <param name="firstNetworkId">Идентификатор одной из сетей, участвующих в обмене user-user связями.</param>
		/// <param name="secondNetworkId">Идентификатор второй сети, участвующей в обмене user-user связями.</param>
		/// <returns>Подразделения, имеющие связи с пользователями, входящими в указанную сеть.</returns>
		public IEnumerable<DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetDivisionsLinkedUsersInOtherNetwork(firstNetworkId, secondNetworkId));
		}

		/// <summary>
		/// Предоставляет общее количество DNS-сегментов.
		/// </summary>
		public int GetDnsSegmentsCount()
		{
			return For<RetrievePipeline>().Get(p => p.GetDnsSegmentsCount());
		}

		/// <summary>
		/// Предоставляет группы сетевых узлов с DNS-серверами, отвечающими заданным критериям. 
		/// </summary>
		/// <param name="nameFilter">Фильтр по имени группы.</param>
		/// <param name="networkIds">Выборка сетей.</param>
		/// <param name="dnsWinsAddressIds">Выборка id адресов сетевых узлов</param>
		/// <returns>Коллекция групп сетевых узлов с DNS-серверами.</returns>
		public IEnumerable<DnsWinsServerDto> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
		{
			// The trailing true selects DNS servers; GetWinsServers makes the same call with
			// false.
			return For<RetrievePipeline>().Get(p => p.GetDnsWinsServerDto(nameFilter, networkIds, dnsWinsAddressIds, true));
		}

		/// <summary>
		/// Предоставляет объекты модели авторизации с учетом входной информации.
		/// </summary>
		/// <param name="request">Информация о запрашиваемом объекте модели авторизации.</param>
		/// <returns>Коллекция данных из требуемого объекта модели авторизации.</returns>
		public IEnumerable<BaseDto> GetEntityObjectsByQuery(RetrieveRequest request)
		{
			WinNccLogger.WriteMethodParameters(request, "RetrievingData");
			// The request is logged before any query runs. A null request throws when
			// request.Query is read inside Query, so the exception is logged and rethrown.
			return For<RetrievePipeline>().Get(p => p.GetObjects(request.Query).ToList());
		}

		/// <summary>
		/// Получает коллекцию записей журнала функций конверта.
		/// </summary>
		/// <returns>Найденные записи журнала функций конверта.</returns>
		public IEnumerable<EnvelopeJournalDto> GetEnvelopeJournals()
		{
			return For<RetrievePipeline>().Get(p => p.GetEnvelopeJournals());
		}

		/// <summary>
		/// Получает коллекцию объектов содержимого связанных с записью журнала функций конверта.
		/// </summary>
		/// <param name="envelopeRecordId">ID записи журнала функций конверта, для которой 
		/// необходимо получить содержимое.</param>
		/// <returns>Найденные объекты.</returns>
		public IEnumerable<int> GetEnvelopeRecordContents(int envelopeRecordId)
		{
			return For<RetrievePipeline>().Get(p => p.GetEnvelopeRecordContents(envelopeRecordId));
		}

		/// <summary>
		/// Метод возвращает ID записи в журнале обмена файлами конвертов по имени транспортного файла.
		/// </summary>
		/// <param name="transportName">Имя транспортного файла.</param>
		public int GetEnvelopeRecordIdByTransportName(string transportName)
		{
			return For<RetrievePipeline>().Get(p => p.GetEnvelopeRecordIdByTransportName(transportName));
		}

		/// <summary>
		/// Предоставляет список узлов других сетей, имеющих связи с заданной сетью.
		/// </summary>
		/// <param name="trustedNetworkId">Id сети, имеющей связи с узлами других сетей.</param>
		/// <returns>Список узлов других сетей.</returns>
		public IEnumerable<NetworkNodeDto> GetExportedNodes(int trustedNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetExportedNodes(trustedNetworkId));
		}

		/// <summary>
		/// Возвращает количество экспортированных объектов для заданной сети. 
		/// </summary>
		/// <param name="networkId">id сети.</param>
		/// <returns>
		/// Первый элемент коллекции - количество экспортированных пользователей.
		/// Второй элемент коллекции - количество экспортированных подразделений.
		/// </returns>
		public IEnumerable<int> GetExportedObjectsCountForNetwork(int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetAmountOfExportedObjectsForNetwork(networkId));
		}

		/// <summary>
		/// Предоставляет список пользователей других сетей, имеющих связи с заданной сетью.
		/// </summary>
		/// <param name="trustedNetworkId">Id сети, имеющей связи с пользователями других сетей.</param>
		/// <returns>Список пользователей других сетей.</returns>
		public IEnumerable<UserDto> GetExportedUsers(int trustedNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetExportedUsers(trustedNetworkId));
		}

		/// <summary>
		/// Загружает настройки сервера заданного типа из базы.
		/// </summary>
		/// <param name="settingsType">Тип настроек.</param>
		/// <returns>Коллекция настроек сервера.</returns>
		public SettingsSection GetGlobalSettings(SettingsType settingsType)
		{
			return For<ServerSettingsManager>().Get(p => p.LoadSettings(settingsType));
		}

		/// <summary>
		/// Получает группы, в которых находятся указанные сетевые узлы.
		/// </summary>
		/// <param name="node1Id">Id первого сетевого узла.</param>
		/// <param name="node2Id">Id второго сетевого узла.</param>
		/// <returns>Группы, в которых находятся сетевые узлы.</returns>
		public IEnumerable<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id)
		{
			return For<RetrievePipeline>().Get(p => p.GetGroupsWhichLinkNetworkNodes(node1Id, node2Id));
		}

		/// <summary>
		/// Предоставляет дату установки продукта.
		/// </summary>
		/// <returns>Дата установки продукта.</returns>
		public DateTime GetInstallationDate()
		{
			return For<RetrievePipeline>().Get(p => p.GetInstallationDate());
		}

		/// <summary>
		/// Предоставляет данные одного из журналов в виде объекта представления DTO.
		/// </summary>
		/// <param name="request">Информация для построения набора записей журнала.</param>
		/// <returns>Данные одного из журналов.</returns>
		public JournalDataDto GetJournalData(JournalRequest request)
		{
			// Resolution happens inside a unit of work so that the processor's data access is
			// bound to it.
			return Query(() =>
				{
					string journalResolveName;
					// Only the audit category has a named registration. Every other category
					// resolves the default, unnamed IJournalRequestProcessor, so a new journal
					// needs both a case here and a matching named registration.
					switch (request.JournalCategory)
					{
						case JournalCategory.Audit:
							journalResolveName = "Audit";
							break;
						default:
							journalResolveName = null;
							break;
					}

					// The processor is disposed when GetData returns, so the returned
					// JournalDataDto must not depend on it afterwards.
					using (var processor = ServiceLocator.Current.Resolve<IJournalRequestProcessor>(journalResolveName))
					{
						return processor.GetData(request);
					}
				});
		}

		/// <summary>
		/// Предоставляет сведения о лицензии, использующейся системой.
		/// </summary>
		/// <returns>Сведения о лицензии.</returns>
		public LicenseDto GetLicense()
		{
			// The container is resolved through the interface inside a unit of work, with no check
			// that a licence is loaded, unlike GetOwnLicense.
			return Query(() =>
				{
					var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
					return new LicenseDto(licenseContainer.LicenseInfo);
				});
		}

		/// <summary>
		/// Предоставляет сведения о пуле сетевых лицензий.
		/// </summary>
		/// <returns>Сведения о пуле сетевых лицензий.</returns>
		public LicensePoolDto GetLicensePool()
		{
			return For<RetrievePipeline>().Get(p => p.GetLicensePool());
		}

		/// <summary>
		/// Предоставляет сведения о доступности всех объектов в природе
		/// для текущей сети.
		/// </summary>
		/// <returns>Результат проверки лицензии.</returns>
		public LicenseValidationInfo GetLicenseValidationInfo()
		{
			return For<RetrievePipeline>().Get(p => p.GetLicenseValidationInfo());
		}

		/// <summary>
		/// Запрашивает сетевой адрес модуля управления сетевой безопаланостью сетью сети, в которой расположен данный сервис.
		/// </summary>
		/// <returns>Сетевой адрес модуля управления сетевой безопаланостью.</returns>
		public string GetNetworAddressOfNccInOwnNetwork()
		{
			// Runs without a unit of work or error logging, so exceptions reach the caller
			// unlogged.
			var service = ServiceLocator.Current.Resolve<NccNodeCache>();
			return service.GetNccAddress();
		}

		/// <summary>
		/// Получает сети, содержащие указанный координатор-шлюз.
		/// </summary>
		/// <param name="ownGatewayCoordinatorId">Идентификатор координатора-шлюза.</param>
		/// <returns>Сети, содержащие указанный координатор-шлюз.</returns>
		public IEnumerable<NetworkDto> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkByOwnGatewayCoordinator(ownGatewayCoordinatorId));
		}

		/// <summary>
		/// Получает группы сетевых узлов, которые удовлетворяют определенному критерию, предназначенному для рассылки ключей и справочников.
		/// </summary>
		/// <param name="filterGroups">Признак, говорящий о необходимости фильтрации групп.</param>
		/// <param name="nameFilter">Строка, содержащая фильтр группы по имени.</param>
		/// <returns>Группы сетевых узлов, удовлетворяющие определенному критерию, предназначенному для рассылки ключей и справочников.</returns>
		public IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkGroupsForKeysAndDirectoriesSending(filterGroups, nameFilter));
		}

		/// <summary>
		/// Предоставляет группы, удовлетворяющие определенному критерию, предназначенному для обновления программного обеспечения.
		/// </summary>
		/// <param name="softwareUpdateType">Тип обновления программного обеспечения.</param>
		/// <returns>Группы узлов, удовлетворяющие определенному критерию, предназначенному для обновления программного обеспечения.</returns>
		public IEnumerable<NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkGroupsForSoftwareUpdate(softwareUpdateType));
		}

		/// <summary>
		/// Получает сетевые узлы, у которых необходимо создать справочники.
		/// </summary>
		/// <returns>Сетевые узлы для создания справочников.</returns>
		public IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries()
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodeIdsForCreateDictionaries());
		}

		/// <summary>
		/// Получает список сетевых узлов, которым назначен заданный DNS-сегмент.
		/// </summary>
		/// <param name="segment">DNS-сегмент сетевого узла.</param>
		/// <returns>Список сетевых узлов, которым назначен заданный DNS-сегмент.</returns>
		public IEnumerable<NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(DnsSegmentDto segment)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodesAffectedByDnsSegmentChange(segment));
		}

		/// <summary>
		/// Получает сетевые узлы, на которые назначена указанная задача.
		/// </summary>
		/// <param name="taskId">Идентификатор зачачи.</param>
		/// <returns>Список идентификаторов сетевых узлов.</returns>
		public IEnumerable<int> GetNetworkNodesByTaskId(int taskId)
		{
			WinNccLogger.WriteMethodParameters(taskId, "RetrievingData");
			// ToList keeps enumeration inside the pipeline's lifetime. The task id is logged
			// before the query runs, so it is recorded even when the query throws.
			return For<AppliedTaskRegistrationPipeline>().Get(p => p.GetNetworkNodesByTask(taskId).ToList());
		}

		/// <summary>
		/// Получает сетевые узлы зарегистрированные в управляемом Policy Manager'ом списке сетевых узлов.
		/// </summary>
		/// <returns>Сетевые узлы Policy Manager'а.</returns>
		public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
		{
			// ToList is required here too, so the sequence is read before the pipeline is
			// disposed.
			return For<AppliedTaskRegistrationPipeline>().Get(p => p.GetNetworkNodesForPolicyManagerManagedNetworkNodesList().ToList());
		}

		/// <summary>
		/// Предоставляет узлы, удовлетворяющие определенному критерию, предназначенному для обновления программного обеспечения.
		/// </summary>
		/// <param name="softwareUpdateType">Тип обновления программного обеспечения.</param>
		/// <returns>Узлы, удовлетворяющие определенному критерию, предназначенному для обновления программного обеспечения.</returns>
		public IEnumerable<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodesForSoftwareUpdate(softwareUpdateType));
		}

		/// <summary>
		/// Предоставляет коллекцию связей заданного сетевого узла с узлами.
		/// </summary>
		/// <param name="networNodeId">Идентификатор сетевого узла.</param>
		/// <param name="networkIds">Идентификаторы сетей.</param>
		/// <param name="nameFilter">Фильтр наименования узла для экспортируемых связей.</param>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <returns>Коллекция связей сетевого узла с узлами.</returns>
		public IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodesLinksByFilter(networNodeId, networkIds, nameFilter, pageNumber, pageSize));
		}

		/// <summary>
		/// Предоставляет коллекцию сетевых узлов, к которым не привязаны пользователи.
		/// </summary>
		/// <param name="networkNodeIds">Набор сетевых узлов, для которых требуется определить отсутствующие связи.</param>
		/// <param name="userIds">Коллекция пользователей.</param>
		/// <returns>Коллекция сетевых узлов, к которым не привязаны пользователи.</returns>
		public IEnumerable<int> GetNetworkNodesWithoutRegisteredUsers(IEnumerable<int> userIds, IEnumerable<int> networkNodeIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodesWhithoutCurrentUsers(userIds, networkNodeIds));
		}

		/// <summary>
		/// Получает Dto сетевых узлов, которые зарегистрированы хотя бы на одном пользователе.
		/// </summary>
		/// <returns>DTO сетевых узлов с пользователями.</returns>
		public IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers()
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkNodesWithRegistredUsers());
		}

		/// <summary>
		/// Предоставляет статистику объектов текущей сети.
		/// </summary>
		/// <param name="networkId">Id сети.</param>
		/// <returns>Статистика объектов текущей сети.</returns>
		public NetworkStatisticsDto GetNetworkStatistics(int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetworkStatistics(networkId));
		}

		/// <summary>
		/// Получает сетевые узлы, имеющие связь узлов других сетей с текущей сетью и имеющие связи только в этой сети.
		/// </summary>
		/// <param name="networkNodeId">Id сетевого узла.</param>
		/// <param name="networkId">Id сети.</param>
		/// <returns>Коллекция сетевых узлов.</returns>
		public IEnumerable<NetworkNodesLinkDto> GetNetwrokNodesLinksWithTrustedNetwork(int networkNodeId, int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetNetwrokNodesLinksWithTrustedNetwork(networkNodeId, networkId));
		}

		/// <summary>
		/// Получает сетевые узлы, зарегистрированные в назначенной задаче.
		/// </summary>
		/// <param name="appliedTaskId">Id назначенной задачи.</param>
		/// <param name="nodeName">Наименование узла.</param>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <returns>Коллекция сетевых узлов.</returns>
		public IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize)
		{
			return For<RetrievePipeline>().Get(p => p.GetNodesRegisteredInAppliedTask(appliedTaskId, nodeName, pageNumber, pageSize));
		}

		/// <summary>
		/// Получает узлы, которым назначен DNS-сегмент.
		/// </summary>
		/// <param name="segmentIds">Id сегментов.</param>
		/// <returns>Список узлов, которым назначен DNS-сегмент.</returns>
		public List<NetworkNodeDto> GetNodesUsesDnsSegments(List<int> segmentIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetNodesUsesDnsSegments(segmentIds));
		}

		/// <summary>
		/// Предоставляет пользователей заданных сетей, удовлетворяющих условиям длы дальнейшего экспорта. 
		/// </summary>
		/// <param name="userId">Идентификатор пользователя, для которого выполняется проверка.</param>
		/// <param name="networkIds">Идентификаторы сетей.</param>
		/// <param name="nameFilter">Фильтр наименования пользователя для экспортируемых связей.</param>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <returns>Пользователи заданных сетей, удовлетворяющие условиям длы дальнейшего экспорта.</returns>
		public IEnumerable<UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
		{
			return For<RetrievePipeline>().Get(p => p.GetNotLinkedUsersByFilter(userId, networkIds, nameFilter, pageNumber, pageSize));
		}

		/// <summary>
		/// Получает незначенные задачи сетевого узла.
		/// </summary>
		/// <param name="networkNodeId">Id сетевого узла.</param>
		public IEnumerable<AppliedTaskDto> GetNotRegisteredTasksByNode(int networkNodeId)
		{
			WinNccLogger.WriteMethodParameters(networkNodeId, "RetrievingData");
			// Parameters are logged first, then the list is materialised within the pipeline's
			// lifetime.
			return For<AppliedTaskRegistrationPipeline>().Get(p => p.GetAppliedTasksByNetworkNode(networkNodeId).ToList());
		}

		/// <summary>
		/// Предоставляет ID объектов модели авторизации с учетом входной информации.
		/// </summary>
		/// <param name="request">Информация о запрашиваемом объекте модели авторизации.</param>
		/// <returns>Коллекция ID данных из требуемого объекта модели авторизации.</returns>
		public IEnumerable<int> GetObjectIdsByQuery(RetrieveRequest request)
		{
			WinNccLogger.WriteMethodParameters(request, "RetrievingData");
			// Unlike GetEntityObjectsByQuery, there is no ToList here; the result is returned as
			// the pipeline yields it.
			return For<RetrievePipeline>().Get(p => p.GetObjectIds(request.Query));
		}

		/// <summary>
		/// Предоставляет количество требуемых объектов.
		/// </summary>
		/// <param name="request">Информация о запрашиваемом объекте модели авторизации.</param>
		/// <returns>Количество требуемых объектов.</returns>
		public int GetObjectsCountByQuery(RetrieveRequest request)
		{
			WinNccLogger.WriteMethodParameters(request, "RetrievingData");
			return For<RetrievePipeline>().Get(p => p.GetAmountOfObjects(request.Query));
		}

		/// <summary>
		/// Предоставляет данные лицензии проекта.
		/// </summary>
		/// <returns>Данные лицензии проекта.</returns>
		public LicenseDto GetOwnLicense()
		{
			// This method runs outside any unit of work and resolves the concrete
			// LicenseContainer, not ILicenseContainer. When no licence is loaded it returns null
			// instead of reading LicenseInfo.
			var licenseServise = ServiceLocator.Current.Resolve<LicenseContainer>();
			if (!licenseServise.IsLicenseLoaded())
			{
				return null;
			}

			var licenseInfo = licenseServise.LicenseInfo;
			return new LicenseDto(licenseInfo);
		}

		/// <summary>
		/// Предоставляет сеть текущего проекта.
		/// </summary>
		/// <returns>Сеть текущего проекта.</returns>
		public NetworkDto GetOwnNetwork()
		{
			return Query(() =>
			{
				// Reading LicenseInfo.NetworkInformation assumes a licence is present; no
				// IsLicenseLoaded check guards this chain.
				var licenseServise = ServiceLocator.Current.Resolve<ILicenseContainer>();

				// The pipeline is resolved directly rather than through For, because this code
				// already runs inside the unit of work opened by Query.
				using (var pipeline = ServiceLocator.Current.Resolve<RetrievePipeline>())
				{
					var query = new QueryObject
					{
						TargetType = DomainModel.Network
					};
					// The own network is found by matching its Number filter to the network number
					// in the licence.
					query.Filters["Number"] = licenseServise.LicenseInfo.NetworkInformation.NetworkNumber;

					// Only the first match is used. If there is no match, the result is null.
					var ownNetwork = (NetworkDto)pipeline.GetObjects(query).FirstOrDefault();
					if (ownNetwork == null)
					{
						// A missing own-network record raises a warning event with empty GUIDs and
						// still returns null to the caller; it is not an error.
						var networkReadProblemMessage = Resources.ThereIsNoRecordInDatabaseAboutOwnNetwork;
						var informationData = new InformationData
						{
							Message = networkReadProblemMessage,
							MessageType = MessageType.Warning
						};
						SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, new[] { informationData });
					}

					return ownNetwork;
				}
			});
		}

		/// <summary>
		/// Предоставляет число доступных лицензий для текущей сети.
		/// </summary>
		/// <returns>Число доступных лицензий для текущей сети.</returns>
		public LicenseDto GetOwnNetworkAvailableLicenseValues()
		{
			return For<RetrievePipeline>().Get(p => p.GetOwnNetworkAvailableLicenseValues());
		}

		/// <summary>
		/// Предоставляет число используемых лицензий для текущей сети.
		/// </summary>
		/// <returns>Число используемых лицензий для текущей сети.></returns>
		public LicenseDto GetOwnNetworkUsedLicenseValues()
		{
			return For<RetrievePipeline>().Get(p => p.GetOwnNetworkUsedLicenseValues());
		}

		/// <summary>
		/// Получает Dto сетевых узлов.
		/// </summary>
		/// <param name="networkNodeIds">ID сетевых узлов.</param>
		/// <returns>DTO сетевых узлов.</returns>
		public IEnumerable<NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetSimpleNetworkNodeDtoByIds(networkNodeIds));
		}

		/// <summary>
		/// Создает UserDto по id.
		/// </summary>
		/// <param name="userIds">Id пользователей сетевых узлов.</param>
		/// <returns>Список DTO.</returns>
		public IEnumerable<UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetSimpleUserDtoByIds(userIds));
		}

		/// <summary>
		/// Получает обновления программного обеспечения.
		/// </summary>
		/// <returns>Обновления программного обеспечения.</returns>
		public IEnumerable<SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent()
		{
			return For<RetrievePipeline>().Get(p => p.GetSoftwareUpdatesWithoutContent());
		}

		/// <summary>
		/// Получает список шаблонов, которым назначен заданный DNS-сегмент.
		/// </summary>
		/// <param name="segment">DNS-сегмент шаблона.</param>
		/// <returns>Список шаблонов, которым назначен заданный DNS-сегмент.</returns>
		public IEnumerable<NamedDto> GetTemplatesAffectedByDnsSegmentChange(DnsSegmentDto segment)
		{
			return For<RetrievePipeline>().Get(p => p.GetTemplatesAffectedByDnsSegmentChange(segment));
		}

		/// <summary>
		/// Получает шаблоны, которым назначен DNS-сегмент.
		/// </summary>
		/// <param name="segmentIds">Id сегментов.</param>
		/// <returns>Список шаблонов, которым назначен DNS-сегмент.</returns>
		public List<TemplateContainerDto> GetTemplatesUsesDnsSegments(List<int> segmentIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetTemplatesUsesDnsSegments(segmentIds));
		}

		/// <summary>
		/// Предоставляет количество незафиксированных объектов.
		/// </summary>
		/// <param name="request">Информация о запрашиваемом объекте модели авторизации.</param>
		/// <returns>Количество незафиксированных объектов.</returns>
		public int GetUncommittedObjectsCountByQuery(RetrieveRequest request)
		{
			// The transaction uses ReadUncommitted so the count includes rows other transactions
			// have not committed yet. It bypasses Query, so failures are not logged under
			// "RetrievingData".
			using (UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
			{
				// This repository raises no events, so counting has no side effects on
				// subscribers.
				using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
				{
					return repository.GetAmountOfObjectsByQuery(request.Query);
				}
			}
		}

		/// <summary>
		/// Получает связи пользователей с другими пользователями, удовлетворяющие условиям.
		/// </summary>
		/// <param name="userId">Id пользователя.</param>
		/// <param name="networkIds">Id сетей.</param>
		/// <param name="nameFilter">Фильтр наименования пользователя для экспортируемых связей.</param>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <returns>Коллекция связей пользователей, удовлетворяющих условиям.</returns>
		public IEnumerable<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
		{
			return For<RetrievePipeline>().Get(p => p.GetUserLinksByFilter(userId, networkIds, nameFilter, pageNumber, pageSize));
		}

		/// <summary>
		/// Получает пользователей, имеющих связи с аккаунтами, входящими в другую сеть.
		/// </summary>
		/// <param name="firstNetworkId">Идентификатор одной из сетей, участвующих в обмене user-user связями.</param>
		/// <param name="secondNetworkId">Идентификатор второй сети, участвующей в обмене user-user связями.</param>
		/// <returns>Пользователи, имеющие связи с аккаунтами, входящими в указанную сеть.</returns>
		public IEnumerable<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetUsersLinkedWithDivisionsInOtherNetwork(firstNetworkId, secondNetworkId));
		}

		/// <summary>
		/// Получает связи пользователя с другим пользователями из других сетей.
		/// </summary>
		/// <param name="userId">Id пользователя.</param>
		/// <param name="trustedNetworkId">Id доверенной сети, пользователя которой имеет связь.</param>
		/// <returns>Связи пользователя с другими пользователями из текущей сети.</returns>
		public IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetUsersLinkedWithUserInOtherNetwork(userId, trustedNetworkId));
		}

		/// <summary>
		/// Предоставляет DTO всех пользователей, назначенных в подразделение и всех подчиненных подразделений.
		/// </summary>
		/// <param name="userId">Id пользователя, для которого требуется получить связи.</param>
		/// <param name="userName">Фильтр имени пользователя.</param>
		/// <param name="divisionName">Фильтр названия подразделения.</param>
		/// <param name="divisionId">Id подразделения, для которого требуется получить связи.</param>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страницы.</param>
		public IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize)
		{
			return For<RetrievePipeline>().Get(p => p.GetUsersRegisteredInDivision(divisionId, userId, divisionName, userName, pageNumber, pageSize));
		}

		/// <summary>
		/// Получает пользователей,  привязанных к сетевым узлам.
		/// </summary>
		/// <param name="networkNodeIds">ID сетевых узлов.</param>
		/// <returns>DTO сетевых узлов с пользователями.</returns>
		public IEnumerable<UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds)
		{
			return For<RetrievePipeline>().Get(p => p.GetUsersRegistredOnNetworkNodes(networkNodeIds));
		}

		/// <summary>
		/// Предоставляет DTO групп сетевых узлов с WINS-серверами, отвечающими заданным критериям. 
		/// </summary>
		/// <param name="nameFilter">Фильтр по имени группы.</param>
		/// <param name="networkIds">Выборка сетей.</param>
		/// <param name="dnsWinsAddressIds">Выборка id адресов сетевых узлов</param>
		/// <returns>Коллекция групп сетевых узлов с WINS-серверами.</returns>
		public IEnumerable<DnsWinsServerDto> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
		{
			// The flag false selects WINS servers from the same query used for DNS.
			return For<RetrievePipeline>().Get(p => p.GetDnsWinsServerDto(nameFilter, networkIds, dnsWinsAddressIds, false));
		}

		/// <summary>
		/// Получает оконечные узлы, назначенные на узлы в другой сети.
		/// </summary>
		/// <param name="firstNetworkId">Идентификатор одной из сетей, участвующих в обмене user-user связями.</param>
		/// <param name="secondNetworkId">Идентификатор второй сети, участвующей в обмене user-user связями.</param>
		/// <returns>Оконечные узлы, назначенные на узлы в другой сети.</returns>
		public IEnumerable<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
		{
			return For<RetrievePipeline>().Get(p => p.GetWorkstationsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId));
		}

		/// <summary>
		/// Проверяет, что у сетевого узла нет связей ни с одним из переданных узлов.
		/// </summary>
		/// <param name="networkNodeId">ID сетевого узла.</param>
		/// <param name="trustedNetworkNodeIds">ID текущих узлов.</param>
		/// <returns>Результат проверки.</returns>
		public bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds)
		{
			return For<RetrievePipeline>().Get(p => p.HasNoUserLinksWithAnyOfTrustedNodes(networkNodeId, trustedNetworkNodeIds));
		}

		/// <summary>
		/// Проверяет возможность назначения заданной DNS-зоны
		/// на DNS-сегмент с учетом пересекающихся зон в других сегментах.
		/// </summary>
		/// <param name="selfSegmentId">ID DNS-сегмента, для которого выполняется проверка назначения зон.</param>
		/// <param name="zoneName">Значение DNS-зоны, назначение которой проверяется.</param>
		/// <returns>True в случае успешной проверки, иначе - False.</returns>
		public bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName)
		{
			return For<RetrievePipeline>().Get(p => p.IsDnsZoneIntersectsWithZoneInOtherSegments(selfSegmentId, zoneName));
		}

		/// <summary>
		/// Предоставляет значение, определяющее факт регистрации сетевого узла в задаче.
		/// </summary>
		/// <param name="networkNumber">Номер сети.</param>
		/// <param name="coordinatorNumber">Номер координатора, которому трансивер назначения подчинен.</param>
		/// <param name="numberOnCoordinator">Номер трансивера назначения.</param>
		/// <param name="role">Тип назначения для трансивера.</param>
		/// <returns>Значение true, если сетевой узел зарегистрирован, иначе false.</returns>
		public bool IsNetworkNodeRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator, AppliedTaskNumber role)
		{
			return For<RetrievePipeline>().Get(p => p.IsNetworkNodeWithAddressRegisteredInRole(networkNumber, coordinatorNumber, numberOnCoordinator, role));
		}

		/// <summary>
		/// Проверяет сетевой узел на регистрацию роли.
		/// </summary>
		/// <param name="networkNumber">Номер сети.</param>
		/// <param name="address">Адрес сетевого узла в текстовом представлении.</param>
		/// <param name="role">Тип роли.</param>
		/// <returns>Результат проверки.</returns>
		public bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, string address, AppliedTaskNumber role)
		{
			return For<RetrievePipeline>().Get(p => p.IsNetworkNodeWithAddressRegisteredInRole(networkNumber, address, role));
		}

		/// <summary>
		/// Предоставляет результат проверки имени сетевого узла или группы сетевых узлов в указанной сети.
		/// </summary>
		/// <returns>Результат проверки имени.</returns>
		public bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.IsNodeOrNetworkGroupNameUniqueInNetwork(name, id, networkId));
		}

		/// <summary>
		/// Предоставляет результат проверки имени псевдонима пользователя в указанной сети.
		/// </summary>
		/// <returns>Результат проверки имени.</returns>
		public bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName)
		{
			return For<RetrievePipeline>().Get(p => p.IsUserAliasUniqueInNetwork(aliasId, aliasName));
		}

		/// <summary>
		/// Предоставляет результат проверки имени пользователя или подразделения в указанной сети.
		/// </summary>
		/// <returns>Результат проверки имени.</returns>
		public bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId)
		{
			return For<RetrievePipeline>().Get(p => p.IsUserOrDivisionNameUniqueInNetwork(name, id, networkId));
		}

		/// <summary>
		/// Проверяет наличие сети в базе по имени.
		/// </summary>
		/// <param name="name">Имя сети.</param>
		/// <returns>Результат проверки.</returns>
		public bool NetworkWithSameNameExists(string name)
		{
			return For<RetrievePipeline>().Get(p => p.NetworkWithSameNameExists(name));
		}

		/// <summary>
		/// Создает сущность сетевых параметров для отображения.
		/// </summary>
		/// <param name="templateIds">Активные шаблоны.</param>
		/// <returns>Результирующая сетевая сущность.</returns>
		public ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(IList<int> templateIds)
		{
			return For<RetrievePipeline>().Get(p => p.ProposeNetworkNodeParams(templateIds));
		}

		/// <summary>
		/// TSource must be IDisposable because GetCore disposes it in a using block after the
		/// delegate finishes.
		/// </summary>
		private static Retriever<TSource> For<TSource>() where TSource : IDisposable
		{
			return new Retriever<TSource>();
		}

		/// <summary>
		/// Выполняет выборку из разных объектов UnitOfWork по разным критериям.
		/// </summary>
		private sealed class Retriever<TSource> where TSource : IDisposable
		{
			public TResult Get<TResult>(Func<TSource, TResult> retriever)
			{
				// The unit of work is opened before the source is resolved, so pipelines resolved
				// from the locator are created and used while that unit of work is current.
				// Reversing this order would resolve the source outside the scope.
				return Query(() => GetCore(retriever));
			}

			/// <summary>
			/// The delegate runs exactly once per call. Its result is returned as is, so null
			/// results pass through to the client.
			/// </summary>
			private TResult GetCore<TResult>(Func<TSource, TResult> retriever)
			{
				// The resolved source is disposed as soon as the delegate returns. Any lazily
				// evaluated sequence returned from it must be materialised inside the delegate,
				// which is why several callers append ToList.
				using (var source = ServiceLocator.Current.Resolve<TSource>())
				{
					return retriever(source);
				}
			}
		}

		/// <summary>
		/// Every read runs inside its own unit of work opened here; any exception is logged under
		/// the "RetrievingData" category and rethrown unchanged, so the WCF error behaviour still
		/// sees the original exception and its stack trace. Nesting another Query call inside the
		/// delegate would open a second unit of work.
		/// </summary>
		private static TResult Query<TResult>(Func<TResult> retriever)
		{
			try
			{
				using (UnitOfWork.Open())
				{
					return retriever();
				}
			}
			catch (Exception e)
			{
				WinNccLogger.WriteError(e, "RetrievingData");
				throw;
			}
		}
	}
}
