using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Collections;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Загружает данные об участниках события.
    /// </summary>
    public class EventParticipantDataLoader : DataLoader<EventParticipantDto>
    {
        private readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EventParticipantDataLoader"/>.
        /// </summary>
        /// <param name="actionRecordId">Идентификатор записи аудита.</param>
        public EventParticipantDataLoader(int actionRecordId)
        {
            this.ActionRecordId = actionRecordId;
        }

        private int ActionRecordId { get; set; }

        /// <summary>
        /// Возвращает данные об участниках события.
        /// </summary>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Количество данных на странице.</param>
        /// <returns>Последовательность данных об участниках события.</returns>
        public override IEnumerable<EventParticipantDto> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // Only the first page is loaded; the page size is ignored and later pages return null.
            if (pageNumber > 0)
            {
                return null;
            }

            // Asks the service for all participants of the audit record set in the constructor.
            return this.service.GetAuditJournalParticipants(this.ActionRecordId);
        }
    }
}
