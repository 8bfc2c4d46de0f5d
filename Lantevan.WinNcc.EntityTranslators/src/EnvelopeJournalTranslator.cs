/*
 * Converts envelope journals into DTOs only. Creating a journal from a DTO is refused with an
 * exception. When filling a DTO, the base fields are copied first, then the display name, the
 * envelope types of the journal's record types, and only those properties that are marked for use
 * in filters.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.Repositories;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(EnvelopeJournalDto), typeof(EnvelopeJournal))]
    public class EnvelopeJournalTranslator : BaseTranslator<EnvelopeJournal, EnvelopeJournalDto>
    {
        /// <summary>
        ///     Инициализирует новый экземпляр типа <see cref="EnvelopeJournalTranslator" />.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="licenseContainer">Контейнер лицензий.</param>
        public EnvelopeJournalTranslator(IJournalRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        /// <summary>
        /// This always throws, so a DTO can never produce a new envelope journal; journals can only
        /// be read out.
        /// </summary>
        protected override EnvelopeJournal CreateNewEntity(EnvelopeJournalDto dto)
        {
            throw new InvalidOperationException("Невозможно создать новый журнал конвертов из dto.");
        }

        protected override void FillDataFromEntityToDto(EnvelopeJournal entity, EnvelopeJournalDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.Name = entity.DisplayName;
            // The DTO's existing collections are appended to, not replaced; a journal with no
            // record types adds nothing.
            dto.EnvelopeTypes.AddRange(
                entity.EnvelopeRecordTypes.Select(
                    item => item.EnvelopeType));
            // Properties whose value lacks IsUsedInFilter are left off the DTO. Each kept entry
            // goes in under its own key.
            foreach (var property in entity.Properties.Where(item => item.Value.IsUsedInFilter))
            {
                dto.Properties.Add(property.Key, property.Value);
            }
        }
    }
}
