using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Представляет модель отображения участника события в списке.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.AuditEventParticipant)]
    public class AuditJournalParticipantInListViewModel : ItemInListViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AuditJournalParticipantInListViewModel"/>, определённой моделью.
        /// </summary>
        /// <param name="model">Модель элемента.</param>
        public AuditJournalParticipantInListViewModel(BaseDto model)
            : base(model)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AuditJournalParticipantInListViewModel"/>, определённой контекстом модели.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        public AuditJournalParticipantInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Возвращает внутренний идентификатор участника события.
        /// </summary>
        [Column("ParticipantIdentifier", DisplayIndex = 1, IsVisible = false, MappedColumnName = "InnerNetworkId")]
        public string InnerNetworkId
        {
            // Reads the identifier field of the wrapped object, shown in the hidden
            // ParticipantIdentifier column.
            get
            {
                return this.DtoProxy.Identifier;
            }
        }

        /// <summary>
        /// Возвращает имя участника события.
        /// </summary>
        [Column("ParticipantName", DisplayIndex = 2, TemplateName = "ParticipantTemplate")]
        public string ObjectName
        {
            // Reads the name of the wrapped object, shown with the ParticipantTemplate template.
            get
            {
                return this.DtoProxy.Name;
            }
        }

        /// <summary>
        /// Возвращает метамодель участника события.
        /// </summary>
        public DomainModel ParticipantDomainModel
        {
            // Reads the participant meta model from the wrapped object.
            get
            {
                return this.DtoProxy.ParticipantDomainModel;
            }
        }

        /// <summary>
        /// Возвращает количество участников событий.
        /// </summary>
        /// <remarks>
        /// Безусловно равно 1, тем не менее, представляется в списке, как тип, позволяющий предоставить список участников события, несмотря на то, что,
        /// единственным участником события, в рамках представленных текущим представлением записей, всегда является только один сущность.
        /// </remarks>
        public int ParticipantsCount
        {
            // Always 1, so a single participant row can be shown in the same form as a list of
            // participants.
            get
            {
                return 1;
            }
        }
    }
}
