namespace Lantevan.WinNcc.Journals
{
    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.NHibernate;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.Envelopes;

    /// <summary>
    /// Класс, реализующий интерфейс логгера конвертов, осуществляет запись в БД журнала на основе записей EnvelopeRepord, NetworkNodeRecord, EnvelopeRecordEvent.
    /// </summary>
    /// <seealso cref="Lantevan.WinNcc.Core.IEnvelopeLogger" />
    public class EnvelopeLogger : IEnvelopeLogger
    {
        /// <summary>
        /// Репозиторий для работы с сущностями.
        /// </summary>
        private readonly IEntityRepository entityRepository;

        /// <summary>
        /// Репозиторий журнала.
        /// </summary>
        private readonly IJournalRepository repository;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Репозиторий журнала. Обязательно требуется передавать с полной моделью журнала.</param>
        /// <param name="entityRepository"> Экземпляр интерфейса репозитория сущностей.</param>
        /// <exception cref="System.ArgumentNullException">
        /// repository.
        /// </exception>
        public EnvelopeLogger(IJournalRepository repository, IEntityRepository entityRepository)
        {
            // entityRepository is not null-checked; it is used only when a node is looked up by
            // address.
            this.entityRepository = entityRepository;
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            // Необходимо, чтобы репозиторий был полным, иначе при добавлении записей конвертов вылетят исключения NotSupportedException..
            this.repository = repository;
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public void Dispose()
        {
            if (this.repository != null)
            {
                this.repository.Dispose();
            }
        }

        /// <summary>
        /// Создает запись журнала о транспортном конверте.
        /// </summary>
        /// <param name="envelopeInformation">Информация о конверте.</param>
        /// <param name="envelopeType">Тип конверта.</param>
        /// <param name="initialEventStatus">Статус конверта, которым будет помечена запись.</param>
        /// <param name="content">Список контейнеров с файлами конверта.</param>
        /// <param name="additionalProperties">Список дополнительных свойств конверта.</param>
        /// <param name="requestEnvelopeName">Внутреннее имя конверта.</param>
        public void CreateEnvelopeRecord(EnvelopeInformation envelopeInformation, EnvelopeType envelopeType, EnvelopeEventStatus initialEventStatus, IEnumerable<Contracts.FileContainer> content, IDictionary<string, object> additionalProperties, string requestEnvelopeName = null)
        {
            if (envelopeInformation == null)
            {
                throw new ArgumentNullException("envelopeInformation");
            }

            EnvelopeRecord transportEnvelopeRecord = this.GetTransportEnvelopeRecord(envelopeInformation);
            // An existing record with the same name stops the call after a warning; no content or
            // events are added.
            if (transportEnvelopeRecord != null)
            {
                    WinNccLogger.WriteWarning(
                        "Обновление статуса записи о конверте " +
                        transportEnvelopeRecord.EnvelopeName +
                        ". Запись уже существует. Дата записи " +
                        transportEnvelopeRecord.RecordDate,
                        "ReceiveEnvelopes");   
                return;
            }

            // Any failure is logged and swallowed, so callers get no exception and nothing is
            // saved if an error occurs before Save.
            try
            {
                // Запись в таблицу EnvelopeRecord
                transportEnvelopeRecord = this.CreateEnvelopeRecord(
                    envelopeInformation.Name,
                    envelopeType,
                    additionalProperties);
                // With a request name whose record exists, content and events attach to that earlier
                // record, and the new transport record is only linked from the events.
                var requestEnvelopeRecord = string.IsNullOrEmpty(requestEnvelopeName) ? transportEnvelopeRecord : GetEnvelopeRecord(requestEnvelopeName) ?? transportEnvelopeRecord;

                if (content != null)
                {
                    foreach (var x in content)
                    {
                        // Запись в таблицу с внутренностями конвектов
                        var envelopeRecordContent =
                            new EnvelopeRecordContent(
                                requestEnvelopeRecord, x.Name,
                                x.Content.ToByteArray());
                        // Content is always attached to the request record, not necessarily to the
                        // newly created transport record.
                        this.repository.Add(envelopeRecordContent);
                    }
                }

                // Поиск в базе записей для данного ID узла из конверта
                foreach (var envelopePrivateHeader in envelopeInformation.PrivateHeaderInformation)
                {
                    var networkNodeRecord = this.GetNetworkNodeRecord(envelopePrivateHeader.NetworkAdress);

                    // Запись в таблицу EnvelopeRecordEvent, помеченные пометкой initialEnvelopeStatus.
                    EnvelopeRecordEvent envelopeRecordEvent = new EnvelopeRecordEvent(
                            requestEnvelopeRecord,
                            networkNodeRecord,
                            initialEventStatus,
                            transportEnvelopeRecord,
                            envelopePrivateHeader.TransportEnvelopeName);
                    this.repository.Add(envelopeRecordEvent);
                }

                // Saved only once, after all records are added, so a failure earlier saves nothing
                // from this call.
                this.repository.Save();
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "ReceiveEnvelopes");
            }
        }

        /// <summary>
        /// Обновляет статус конверта по его запросному внутреннему имени.
        /// </summary>
        /// <param name="requestEnvelopeName">Внутреннее имя конверта.</param>
        /// <param name="eventStatus">Статус записи о конверте.</param>
        /// <param name="networkNode">Узел сети.</param>
        public void UpdateEnvelopeStatus(
            string requestEnvelopeName, EnvelopeEventStatus eventStatus, NetworkNode networkNode)
        {
            // A node not yet in the journal still gets a new record object, see
            // GetNetworkNodeRecord.
            this.UpdateEnvelopeStatus(
                requestEnvelopeName,
                eventStatus,
                this.GetNetworkNodeRecord(new NetworkNodeInfo(networkNode)));
        }

        /// <summary>
        /// Создает запись о транспортном конверте в таблице репозитария журнала.
        /// </summary>
        /// <param name="envelopeName">Внутреннее имя конверта.</param>
        /// <param name="envelopeType">Тип конверта.</param>
        /// <param name="additionalProperties">Список дополнительных свойств конверта.</param>
        /// <returns>Добавленная запись о транспортном конверте.</returns>
        private EnvelopeRecord CreateEnvelopeRecord(
            string envelopeName, EnvelopeType envelopeType, IDictionary<string, object> additionalProperties)
        {
            EnvelopeRecordType envelopeRecordType = this.repository.GetEnvelopeRecordType((int)envelopeType);
            var expando = new EnvelopeRecord(envelopeRecordType, envelopeName);
            expando.AddProperties(additionalProperties);
            this.repository.Add(expando);

            return expando;
        }

        /// <summary>
        /// Получает запись о транспортном конверте в таблице репозитария журнала.
        /// </summary>
        /// <param name="envelopeName"> Имя транспортного конверта.</param>
        /// <returns>
        /// Запись о транспортном конверте.
        /// </returns>
        private EnvelopeRecord GetEnvelopeRecord(string envelopeName)
        {
            return this.repository.GetEnvelopeRecordByTransportName(envelopeName);
        }

        /// <summary>
        /// Возвращает информацию об узле из репозитария журнала.
        /// </summary>
        /// <param name="networkNodeInfo">
        ///  Информация об узле сети.
        /// </param>
        /// <returns>
        /// Найденная запись.
        /// </returns>
        private NetworkNodeRecord GetNetworkNodeRecord(NetworkNodeInfo networkNodeInfo)
        {
            NetworkNodeRecord networkNodeRecord = this.repository.GetNetworkNodeRecord(networkNodeInfo);

            // An unknown node yields a new unsaved record, which is stored together with the event
            // that references it.
            return networkNodeRecord ?? new NetworkNodeRecord(networkNodeInfo);
        }

        /// <summary>
        /// Возвращает информацию об узле.
        /// </summary>
        /// <param name="networkAddress">
        ///  Сетевой адрес узла в байтовом представлении.
        /// </param>
        /// <returns>
        /// Найденная запись.
        /// </returns>
        private NetworkNodeRecord GetNetworkNodeRecord(string networkAddress)
        {
            // The address must be at least 12 hex characters: region, area and address take 4
            // each, e.g. "000100020003" gives 1, 2, 3. Bad input throws, and CreateEnvelopeRecord
            // catches it.
            var region = Int16.Parse(networkAddress.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
            var area = Int16.Parse(networkAddress.Substring(4, 4), System.Globalization.NumberStyles.HexNumber);
            var address = Int16.Parse(networkAddress.Substring(8, 4), System.Globalization.NumberStyles.HexNumber);

            var networkNodeInfo = this.entityRepository.GetNetworkNodeInfo(region, area, address);

            if (networkNodeInfo == null)
            {
                // For a node missing from the entity repository, a placeholder record is built
                // from the parsed parts, with zeros for the fields that are unknown.
                return new NetworkNodeRecord(region, 0, area, address, networkAddress, 0);
            }
            return GetNetworkNodeRecord(networkNodeInfo);
        }

        /// <summary>
        /// Возвращает транспортный конверт из БД журнала.
        /// </summary>
        /// <param name="envelopeInformation">
        /// Информация о транспортном конверте.
        /// </param>
        /// <returns>
        /// Транспортный конверт.
        /// </returns>
        private EnvelopeRecord GetTransportEnvelopeRecord(EnvelopeInformation envelopeInformation)
        {
            return this.repository.GetEnvelopeRecord(envelopeInformation.Name);
        }

        /// <summary>
        /// Обновляет статус конверта по его запросному внутреннему имени.
        /// </summary>
        /// <param name="requestEnvelopeName">
        /// Запросное внутреннее имя конверта.
        /// </param>
        /// <param name="eventStatus">
        /// Статус записи о конверте.
        /// </param>
        /// <param name="networkNodeRecord">
        /// Запись о узле сети
        /// </param>
        private void UpdateEnvelopeStatus(string requestEnvelopeName, EnvelopeEventStatus eventStatus, NetworkNodeRecord networkNodeRecord)
        {
            var envelopeRecord = this.GetEnvelopeRecord(requestEnvelopeName);
            // An unknown request name only logs a warning; no event is written.
            if (envelopeRecord != null)
            {
                EnvelopeRecordEvent envelopeRecordEvent = new EnvelopeRecordEvent(
                          envelopeRecord,
                          networkNodeRecord,
                          eventStatus,
                          null,
                          null);
                this.repository.Add(envelopeRecordEvent);
                this.repository.Save();
            }
            else
            {
                WinNccLogger.WriteWarning(
                    "Обновление статуса записи о конверте " +
                    requestEnvelopeName +
                    ". Не найдена запись о конверте.",
                    "ReceiveEnvelopes");
            }
        }
    }
}
