/*
 * Presents the list of audit journals. The constructor sets up the display (single-row selection,
 * help topic, icon and template), attaches an AuditJournalDataLoader as the row source, and
 * assigns journal actions and commands. TotalCount asks the service for the number of journals the
 * first time it is read and caches that value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Представляет модель представления журналов аудита.
    /// </summary>
    public class AuditJournalListViewModel : CountedCollectionViewModel<AuditJournalDto, QueryObject>
    {
        /// <summary>
        /// Stays null until TotalCount is first read, and keeps that value afterwards.
        /// </summary>
        private int? totalCount;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AuditJournalListViewModel"/>.
        /// </summary>
        public AuditJournalListViewModel() : base(ContextFactory.GetCopyContext(null))
        {
            this.HelpTopicIdentifier = "Event_Log.htm";

            // Each instance returns the same fixed hash string.
            this.GetHashStringDelegate = () => "4EB85F83-4892-4E80-95BF-68D778127C4E";
            this.Name = Resources.AuditJournals;
            this.SelectionMode = DataGridSelectionMode.Single;
            this.ViewModelTemplate = "CommandCollectionTemplate";
            this.Icon = ResourceHelper.GetResource<ImageSource>("imgReport");
            this.ReadOnly = false;

            AuditJournalDataLoader dataLoader = new AuditJournalDataLoader();
            // The loader supplies the rows on page 0, optionally narrowed by its Filter.
            this.AddDataLoader(dataLoader);

            this.Actions = JournalActions.Create(this);
            // The shared journal commands are copied into a new list, so changing this list does
            // not change UICommandManager.JournalsCommands.
            this.Commands = new List<ICommand>(UICommandManager.JournalsCommands);
            this.ShowItemsContextMenu = true;
        }

        /// <summary>
        /// Возвращает количество записей.
        /// </summary>
        public int TotalCount
        {
            get
            {
                // The count is computed once, so journals added or removed later are not reflected
                // here.
                if (!this.totalCount.HasValue)
                {
                    this.totalCount = ViewModel.service.GetAuditJournals().Count();
                }

                return this.totalCount.Value;
            }
        }
    }
}
