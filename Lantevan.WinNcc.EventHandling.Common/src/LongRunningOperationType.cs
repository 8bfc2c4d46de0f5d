namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Описывает тип длительной операции, с которой связано то или иное событие.
    /// </summary>
    public enum LongRunningOperationType
    {
        /// <summary>
        /// Неопределено
        /// </summary>
        None,

        /// <summary>
        /// Создание справочников
        /// </summary>
        DictionariesCreation,

        /// <summary>
        /// Создание конвертов
        /// </summary>
        EnvelopesCreation,

        /// <summary>
        /// Обработка результата загрузки импорта в мониторе сети
        /// </summary>
        ImportProcessing,

        /// <summary>
        /// Создание импорта
        /// </summary>
        ImportCreation,

        /// <summary>
        /// Создание экспорта
        /// </summary>
        ExportCreation,
        
        /// <summary>
        /// Сохранение на диск
        /// </summary>
        SaveOnDisk,
        
        /// <summary>
        /// Отправка импорта по VipNet MFTP
        /// </summary>
        SendViaMftp,
        
        /// <summary>
        /// Сохранение пакета обновления ПО
        /// </summary>
        SaveSoftwareUpdate,
        
        /// <summary>
        /// Распространение пакета обновления ПО
        /// </summary>
        DistributeSoftwareUpdate,

        /// <summary>
        /// Связывание по шаблону
        /// </summary>
        LinkByTemplate,

        /// <summary>
        /// Развёртывание сети
        /// </summary>
        InitialNetworkDeployment,

        /// <summary>
        /// Удаление объектов из списка доверенных
        /// </summary>
        RemoveTrustedNetwork,

        /// <summary>
        /// Вычисление изменений в компонентах при обработке ответного импорта
        /// </summary>
        CalculateChangesInImport,

        /// <summary>
        /// Создание резервной копии БД
        /// </summary>
        Backuping,

        /// <summary>
        /// Проверка на конфликты
        /// </summary>
        CheckConflicts,

        /// <summary>
        /// Конвертация
        /// </summary>
        Convertation,

        /// <summary>
        /// Автоматическое применение входящих импортов ответов
        /// </summary>
        AutoImportProcessing,

        /// <summary>
        /// Создание и отправка экспорта
        /// </summary>
        CreateAndSendExport,

        /// <summary>
        /// Применение шаблонов к координаторам
        /// </summary>
        ApplyTemplateToCoordinators,

        /// <summary>
        /// Применение шаблонов к РПМ
        /// </summary>
        ApplyTemplateToWorkstations,

        /// <summary>
        /// Применение шаблонов к конечным узлам
        /// </summary>
        ApplyTemplateToEndpoint,

        /// <summary>
        /// Применение шаблонов к сетевым объектам
        /// </summary>
        ApplyTemplateToNetworkObjects,

        /// <summary>
        /// Применение шаблонов
        /// </summary>
        ApplyTemplates,

        /// <summary>
        /// Создание связей
        /// </summary>
        CreateLinks,

        /// <summary>
        /// Удаление связей
        /// </summary>
        DeleteLinks,

        /// <summary>
        /// Регистрация участника узла сети в группе объектов
        /// </summary>
        RegisterNodeInNetworkGroup,

        /// <summary>
        /// Регистрация узла сети в группе участников
        /// </summary>
        RegisterNetworkGroupInNode,

        /// <summary>
        /// Удаление группы объектов
        /// </summary>
        NetworkGroupRemoving,

        /// <summary>
        /// Удаление участника группы
        /// </summary>
        DeletingNodeFromGroup,

        /// <summary>
        /// Удаление группы объектов из списка в узле сети
        /// </summary>
        DeletingGroupFromNode,

        /// <summary>
        /// Создание связей между группами объектов
        /// </summary>
        CreateLinksBetweenNetworkGroups,

        /// <summary>
        /// Удаление связей между группами объектов
        /// </summary>
        DeleteLinksBetweenNetworkGroups,

        /// <summary>
        /// Удаление связи между группой объектов и узлом на стороне группы объектов
        /// </summary>
        DeleteLinkBetweenNetworkGroupAndNode,

        /// <summary>
        /// Удаление связи между группой объектов и узлом на стороне узла сети
        /// </summary>
        DeleteLinkBetweenNetworkGroupAndNodeAtNodeSide,

        /// <summary>
        /// Создание связи между группой объектов и узлом на стороне группы объектов
        /// </summary>
        CreateLinkBetweenNetworkGroupAndNode,

        /// <summary>
        /// Создание связи между группой объектов и узлом на стороне узла сети
        /// </summary>
        CreateLinkBetweenNetworkGroupAndNodeAtNodeSide,

        /// <summary>
        /// Очистка БД
        /// </summary>
        ResetDictionaries,

        /// <summary>
        /// Создание отчета о структуре Сети
        /// </summary>
        NetworkStructureReportCreating,

        /// <summary>
        /// Применение сегмента DNS-серверов
        /// </summary>
        DnsSegmentApplying,

        /// <summary>
        /// Удаление сегмента DNS-серверов
        /// </summary>
        DnsSegmentDeleting,

        /// <summary>
        /// Рассылка ключей с загрузкой
        /// </summary>
        KeyCastingWithLoading,

        /// <summary>
        /// Выпуск сертификатов или списка отзыва
        /// </summary>
        CertificateIssuingOrCrlCreating,

        /// <summary>
        /// Активация базы партнером
        /// </summary>
        ActivateBaseByPartner,

        /// <summary>
        /// Отправка активной базы партнеру
        /// </summary>
        ActiveBaseSendingToPartner,

        /// <summary>
        /// Обновление матрицы межсетевого экрана
        /// </summary>
        UpdateFirewallMatrix,

        /// <summary>
        /// Проверка сервера
        /// </summary>
        ChekingServer,

        /// <summary>
        /// Открытие отладочного соединения
        /// </summary>
        OpenDebugConnection,

        /// <summary>
        /// Получение статистики отладочного соединения
        /// </summary>
        GetDebugConnectionStatistics,

        /// <summary>
        /// Обновление задачи ЦУС
        /// </summary>
        UpdateNccTask,

        /// <summary>
        /// Создание домена
        /// </summary>
        CreateDomain,

        /// <summary>
        /// Удаление домена
        /// </summary>
        RemoveDomain,

        /// <summary>
        /// Создание сети
        /// </summary>
        CreateNetwork,

        /// <summary>
        /// Обновление DSMS
        /// </summary>
        DsmsUpdate,

        /// <summary>
        /// Сохранение сети
        /// </summary>
        SaveNetworkAsOperation,

        /// <summary>
        /// Разбор файла конфигурации доверенных сетей
        /// </summary>
        TrustedNetworksConfigurationFileParsingOperation,

        /// <summary>
        /// Обновление доверенных сетей
        /// </summary>
        UpdateTrustedNetworksOperation,

        /// <summary>
        /// Запись доверенных сетей
        /// </summary>
        WriteTrustedNetworksOperation,

        /// <summary>
        /// Обработка компонентов модели
        /// </summary>
        ProcessingModelComponents,

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        SaveSettings,
    }
}
