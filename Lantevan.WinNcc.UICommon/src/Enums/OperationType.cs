using Lantevan.WinNcc.UICommon.ViewModels;
using System.Collections.Generic;
using System.ComponentModel;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Enums
{
    /// <summary>
    /// Типы состояния блокировки интерфейса
    /// </summary>
    public enum InterfaceBlockType
    {
        /// <summary>
        /// Блокировка интерфейса части интерфейса, написаной на WPF 
        /// </summary>
        Ncc,

        /// <summary>
        /// Блокировка интерфейса части интерфейса, которая основана на HTML-странице и скриптах на JavaScript.
        /// </summary>
        Kca
    }

    /// <summary>
    /// Типы операций над объектами
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Добавление
        /// </summary>
        Add,

        /// <summary>
        /// Редактирование
        /// </summary>
        Edit,

        /// <summary>
        /// Удаление
        /// </summary>
        Delete
    }

    /// <summary>
    /// Узлы, которым нужно отослать словари и ключи
    /// </summary>
    public enum DictionaryTargetNodes
    {
        /// <summary>
        /// Текущий узел
        /// </summary>
        CurrentNode,

        /// <summary>
        /// Все узлы сети
        /// </summary>
        AllNodes
    }

    /// <summary>
    /// Типы проверок на конфликты
    /// </summary>
    public enum ConflictCheckType
    {
        /// <summary>
        /// Тип проверки конфликтов сети
        /// </summary>
        Network,

        /// <summary>
        /// Тип проверки конфликтов словарей
        /// </summary>
        Dictionary,

        /// <summary>
        /// Тип проверки конфликтов выгрузки
        /// </summary>
        Export
    }

    /// <summary>
    /// Типы причин перепроверок на конфликты
    /// </summary>
    public enum ConflictCheckReasonType
    {
        /// <summary>
        /// Причина не определена
        /// </summary>
        None,

        /// <summary>
        /// Причина перепроверки - создание словарей
        /// </summary>
        DictionaryCreate,

        /// <summary>
        /// Причина перепроверки - отсылка словарей
        /// </summary>
        DictionarySend,
    }

    /// <summary>
    /// Действия которые нужжно осуществить во время взаимодействия с доверенной сетью
    /// </summary>
    public enum NetworkInteractionActionType
    {
        /// <summary>
        /// Создать первоначальную выгрузку сетей
        /// </summary>
        CreateInitialExport,

        /// <summary>
        /// Провести исследование информации загруженной под цифровой конверт, 
        /// отображаемой на странице "Схема согласования загрузок"
        /// </summary>
        LoadNetworkInteractionInformation
    }

    /// <summary>
    /// Доступные NCC типы межсетевого взаимодействия
    /// </summary>
    public enum SelectedFirewall
    {
        /// <summary>
        /// Без средств защиты
        /// </summary>
        [Description("Без средств защиты")]
        None = 100,

        /// <summary>
        /// Статический NAT
        /// </summary>
        [Description("Статический NAT")]
        StaticNAT = 101,

        /// <summary>
        /// Динамический NAT
        /// </summary>
        [Description("Динамический NAT")]
        DynamicNAT = 102,

        /// <summary>
        /// Координатор
        /// </summary>
        [Description("Координатор")]
        Coordinator = 103,

        /// <summary>
        /// Запрос на IP-сервер
        /// </summary>
        [Description("Запрос на IP-сервер")]
        RequestOnIPServer = 104
    }
}
