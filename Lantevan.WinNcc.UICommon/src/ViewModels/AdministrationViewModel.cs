/*
 * Builds the administration section of the main window with a null model, adding child views for
 * system users and for the envelope and audit journals.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class AdministrationViewModel : MainWindowElementViewModel
    {
        public AdministrationViewModel()
            : base(new ModelContextBase<BaseDto>(null))
        {
            // Пользователи
            AddChildView(new SystemUserListViewModel());

            // Журналы
            AddChildView(new EnvelopeJournalListViewModel());
            AddChildView(new AuditJournalListViewModel());
        }
    }
}
