/*
 * Sets up the list view model for the envelope journal: the constructor fixes its help page, name,
 * icon, template and single-row selection, registers an EnvelopeJournalDataLoader, and attaches
 * journal actions and a copy of the shared journal commands. TotalCount is computed once from the
 * service and then cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Содержит коллекцию записей журнала конвертов.
    /// </summary>
    public class EnvelopeJournalListViewModel : CountedCollectionViewModel<EnvelopeJournalDto, QueryObject>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public EnvelopeJournalListViewModel()
            : base(ContextFactory.GetCopyContext(null))
        {
            HelpTopicIdentifier = "Transport_Envelopes_Log.htm";
            // The hash delegate returns a constant, so every instance of this list reports the
            // same hash.
            GetHashStringDelegate = () => "4EB85F83-4892-4E80-95BF-61D171117141";
            Name = Resources.JournalOfEnvelopes;
            SelectionMode = DataGridSelectionMode.Single;
            ViewModelTemplate = "CommandCollectionTemplate";
            Icon = ResourceHelper.GetResource<ImageSource>("imgReport");
            ReadOnly = false;

            var dataLoader = new EnvelopeJournalDataLoader();
            AddDataLoader(dataLoader);

            IsSelected = true;
            Actions = JournalActions.Create(this);
            // A new list is filled from UICommandManager.JournalsCommands, so later changes to
            // this view model's Commands do not touch the shared list.
            Commands = new List<ICommand>(UICommandManager.JournalsCommands);
            ShowItemsContextMenu = true;
        }

        /// <summary>
        /// Общее количество журналов аудита
        /// </summary>
        public int TotalCount
        {
            get
            {
                // The count is queried on the first read and kept in the nullable field; later
                // reads reuse it and never query again, even if journals are added meanwhile.
                if (_totalCount == null)
                {
                    _totalCount = ViewModel.service.GetAuditJournals().Count();
                }

                return (int)_totalCount;
            }
        }

        private int? _totalCount;
    }
}
