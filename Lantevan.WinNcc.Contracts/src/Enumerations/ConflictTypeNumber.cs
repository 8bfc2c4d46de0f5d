using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Перечисление номеров типов конфликтов (поиска не соблюдённых зависимовстей)
	public enum ConflictTypeNumber
	{
		/// Неизвестный тип
		Unknown = 0,
		
		/// Конфликт прикладных задач. В примененных прикладных задачах сети  обнаружены рабочие станции, на которых нет назначенных ролей.
		[ConflictTypeDescription("FoundNetworkNodesWithNoRolesRegistered","AddRolesOnNodes")]
		WorkstationNotRegInAppliedTask = 1,
		/// по спецификации обнаружены рабочие станции, к которым не зарегистрирован пользователь
		[ConflictTypeDescription("FoundNetworkNodesWithNoUserRegistered", "RegisterUsersOnNodesListed")]
		NoUsersOnWorkstation = 2,
		/// по спецификации Обнаружены несвязанные сегменты сети
		[ConflictTypeDescription("FoundNonLinkedSegmentsOfNetwork","ForPairingSegmentCreateInterserverChannel")]
		UnlinkedSegments = 3,
		/// Превышено максимальное количество узлов в сети
		[ConflictTypeDescription("MaximumNodesCountInNetworkExceeded","DeleteExtraNodes")]
		NetworkNodesCountLicenseLimit = 4,
		/// Ограничение лицензии на число назначений прикладных задач
		[ConflictTypeDescription("MaximumNodesWithRoleCountExceeded", "DeleteExtraRoleRegistrationsOrRequestNewLicense")]
		RolesCountLicenseLimit = 6,
		/// Превышено максимальное количество туннелей
		[ConflictTypeDescription("MaximumTunnelsCountExceeded", "DecreaseMaximumTunnelsCountOrRequestNewLicense")]
		TunelsCountLicenseLimit = 7,
		/// по спецификации обнаружены координаторы, к которым не зарегистрирован пользователь
		[ConflictTypeDescription("NoUsersFoundOnListedCoordinators", "AddUsersOnListedCoordinators")]
		NoUsersOnCoordinator = 8,
		/// по спецификации обнаружено, что нет пользователя либо на NCC, ни на одном из узлов сети
		[ConflictTypeDescription("NoUserOnNccNode", "AddUserOnNodeListed")]
		NoUserOnNcc = 9,
		/// по спецификации Обнаружены координаторы, на которых нет назначенных ролей
		[ConflictTypeDescription("ThereAreNoAnyRoleOnCoordinator", "AddRolesOnNodesListed")]
		CoordinatorNotRegInAppliedTask = 10,
		/// по спецификации Текущий пользователь зарегистрирован в сети, но не зарегистрирован ни на одном из узлов
		[ConflictTypeDescription("UserHasNotRegisteredOnAnyNetworkNode", "AddUsersOnNodesListedAbove")]
		UserWithNoNode = 11,

		/// Срок действия лицензии истекает
		[ConflictTypeDescription("LicenseExpirationMessage", "UpdateLicense")]
		LicenseExpireIsComming = 12,
		/// Срок действия лицензии истек
		[ConflictTypeDescription("LicenseExpired", "UpdateLicense")]
		LicenseExpired = 13,
		/// Лицензия была выпущена для использования с более старыми версиями ЦУС. Невозможно использовать лицензию с данной версией ЦУС
		[ConflictTypeDescription("LicenseCannotBeUsedWithCurrentVersionOfAdministrator", "UpdateLicense")]
		ObsoleteLicenseVersion = 14,
		/// Превышено максимальное количество узлов, с установленным ПАК ViPNet Policy Manager в сети
		[ConflictTypeDescription("MaximumPolicyManagerNodesExceeded", "DeleteExtraNodesFromPolicyManagerOrRequestNewLicense")]
		MaximumPolicyManagerNodes = 15,
		/// Количество лицензий на один из видов ПАК превышено. Возможно, в лицензию вносились изменения.
		[ConflictTypeDescription("LicenceCountIsInvalid", "PossibleLicenceCountExceed")]
		LicenseDistributionIncorrect = 16,
		/// Принудительно ограничено добавление узлов , на которых установлен ПАК ViPNet IPSec клиент в режиме client-to-site
		[ConflictTypeDescription("MaximumIPSecClientToSiteExceeded", "DeleteExtraNodesFromIPSecClientOrRequestNewLicense")]
		MaximumIPSecClientToSite = 17,
		/// Принудительно ограничено добавление узлов, на которых установлен ViPNet IPSec Gateway в режиме gateway-to-site
		[ConflictTypeDescription("MaximumIPSecGatewayToSiteExceeded", "DeleteExtraNodesFromIPSecGatewayOrRequestNewLicense")]
		MaximumIPSecGatewayConnection=18,
		/// Лицензия на использование базового ПО ЦУС истекла
		[ConflictTypeDescription("RoleExpired", "UpdateLicense")]
		BasicRoleExpired = 19,
		/// Лицензия на использование ПО ЦУС на узлах сети истекла
		[ConflictTypeDescription("RoleExpired", "UpdateLicense")]
		AdditionalRoleExpired = 20,
		/// Принудительно ограничено количество узлов с ролью "ПО наблюдателя режимов работы ПС"
		[ConflictTypeDescription("MaximumStateWatcherManagedNodesNumber", "DeleteExtraNodesFromStateWatcherManagedNodesNumber")]
		MaximumStateWatcherManagedNodesNumber = 21,
		/// Принудительно ограничено количество производных узлов с ролью "ПО наблюдателя режимов работы ПС"
		[ConflictTypeDescription("MaximumStateWatcherDerivedNodesNumber", "DeleteExtraNodesFromStateWatcherDerivedNodesNumber")]
		MaximumStateWatcherDerivedNodesNumber = 22,
		/// Обнаружены узлы, не назначенные в прикладной задаче при экспорте
		[ConflictTypeDescription("ExportedNodesWithoutAppliedTask", "AddRolesOnNodes")]
		ExportedNodesWithoutAppliedTask = 23,
		/// Обнаружены координаторы с открытым или закрытым ключом координатора
		[ConflictTypeDescription("UnLinkedCoordinators", "LinkCoordinatorsForLinkedClients")]
		LinkCoordinatorsForLinkedClients = 24,
		/// Обнаружены координаторы с открытым или закрытым ключом координатора
		[ConflictTypeDescription("UnLinkedCoordinators", "LinkCoordinatorsForForLinkedWorkstationAndCoordinator")]
		LinkCoordinatorsForLinkedWorkstationAndCoordinator = 25,
		/// Обнаружены координаторы с открытым или закрытым ключом координатора
		[ConflictTypeDescription("UnLinkedCoordinators", "LinkCoordinatorToGatewayForLinkBetweenOwnWorkstationAndTrustedNode")]
		LinkCoordinatorToGatewayForLinkBetweenOwnWorkstationAndTrustedNode = 26,
		/// Обнаружены координаторы с открытым или закрытым ключом координатора
		[ConflictTypeDescription("UnLinkedCoordinators", "LinkCoordinatorToGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation")]
		LinkCoordinatorToGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation = 27,
		/// Обнаружены серверы сервиса сегментов для которых не назначены сами сегменты
		[ConflictTypeDescription("NoDnsSegmentsForServers", "SetDnsSegmentForAllDnsServers")]
		SetDnsSegmentsForDnsServers = 28,
		/// Обнаружены координаторы, для которых не указаны адреса обращения или адреса обращения их серверов соединений
		[ConflictTypeDescription("NoAccessAddressesForCoordinatorAndItsConnectionServer", "SetAccessAddressesForCoordinatorOrItsConnectionServer")]
		CoordinatorAccessAddresses = 29,
		/// Обнаружены клиенты, для которых не указан адрес сервера соединений
		[ConflictTypeDescription("NoConnectionServer", "SetConnectionServer")]
		ConnectionServerRequired = 30,
		/// Типы конфликтов клиента (исключаемые из проверок и показываемые отдельно), без описания в справочнике конфликтов
		ObjectAlreadyAddedToSelectedTemplate = 31,
		LicenseAlreadyAddedToSelectedTemplate = 32,
		ComponentAlreadyAddedToSelectedTemplate = 33,
		ComponentForNodeAlreadyAddedToSelectedTemplate = 34,
		NodeCanNotBeAddedToTemplate = 35,
		DeletedNodeExistsInSelectedNetwork = 36,
		DeletedLicenseExistsInSelectedNetwork = 37,
		NeccSettingsIsOutdated = 38,
		ConfigProvidersNeedToBeReinited = 39,
		ObjectNameAlreadyExists = 40,
		NetworkNumberAlreadyExists = 41,
		UserFirstLastNameAlreadyExists = 42,
		UserLoginAlreadyExists = 43,
		CoordinatorsCountOfSortIsNotEquals = 44,
		CoordinatorsCountOfSubnetworkIsNotEquals = 45,
		CoordinatorsCountOfAdministrationIsNotEquals = 46,
		CoordinatorsCountOfGatewayIsNotEquals = 47,
		CoordinatorModeOfSortIsNotEquals = 48,
		CoordinatorModeOfSubnetworkIsNotEquals = 49,
		RcuNotSuportedCommands = 50,
		ApplicationMayBreak = 51,
		IdleTimeParameterNotSupported = 52,
		LowControllerMemory = 53,
		UpdateKeyTimeInThePastParameterNotSupported = 54,
		ClientNodeDuplicate = 55,
		RawDataForCoordinatorNodes = 56,
		ConflictGatewayPersetKeysGuids = 57,
		NccHasNoSummaryKeysInBase = 58,
		NodeHasNoKeyInBase = 59,
		NetworkNodeBasicRoleCount = 60,
		NetworkNodeBasicRoleChoice = 61,
		NetworkNodeBasicRoleType = 62,
		LinkedAbonentsSource = 63,
		LinkedAbonentsTarget = 64,
		LinkedGateMediaType = 65,
		LinkedGateGroup = 66,
	}
}
