/*
 * List item view model for both audit and envelope journal entries, as the two DefaultViewForType
 * attributes declare. Both constructors only pass the dto or its context on to
 * ItemInListViewModel, and the entry's name is the only column it adds.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Элемент списка на основе AuditJournalDto, EnvelopeJournalDto
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.AuditJournal)]
    [DefaultViewForType(ModelType = DomainModel.EnvelopeJournal)]
    public class JournalInListViewModel : ItemInListViewModel
    {
        public JournalInListViewModel(BaseDto model)
            : base(model)
        {
        }

        public JournalInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Name column: it is always visible at display index 1, its visibility cannot be toggled,
        /// it can be filtered through the mapped "Name" column and it is sorted ascending.
        /// </summary>
        [Column("name",
            TemplateName = "NodeNameTemplate",
            CanFilter = true,
            MappedColumnName = "Name",
            IsVisible = true,
            DisplayIndex = 1,
            CanChangeVisibility = false,
            SortDirection = ColumnSortDirection.Ascending)]
        public string ObjectName
        {
            get { return DtoProxy.Name; }
        }
    }
}
