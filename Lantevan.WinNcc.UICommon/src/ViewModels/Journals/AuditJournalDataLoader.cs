/*
 * Loads every audit journal from the service in one call and ignores paging: page 0 returns the
 * full list, and any later page returns null. When Filter is not blank, only journals whose Name
 * contains it, case-insensitively, are kept. The result is ordered by Name.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Collections;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    public class AuditJournalDataLoader : QueryObjectDataLoader<AuditJournalDto, QueryObject>
    {
        private readonly IClientService service;

        public AuditJournalDataLoader()
        {
            Query = new QueryObject(DomainModel.AuditJournal, false, false);
            service = ModelsFactory.Container.Resolve<IClientService>();
        }

        public override IEnumerable<AuditJournalDto> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // A null result for any page after the first signals that all data was delivered on
            // page 0.
            if (pageNumber > 0)
            {
                return null;
            }

            IEnumerable<AuditJournalDto> objects = service.GetAuditJournals();
            if (!string.IsNullOrWhiteSpace(Filter))
            {
                // The comparison ignores case, so the filter "aud" matches the name "Audit".
                objects = objects.Where(x => (x.Name.IndexOf(Filter, System.StringComparison.OrdinalIgnoreCase) != -1));
            }

            return objects.OrderBy(x => x.Name);
        }
    }
}
