/*
 * Drives a journal screen. At construction it builds filter rows from the journal's filterable
 * properties, overlays rows saved by an earlier session and loads the report at once. Each refresh
 * turns the filter rows into a JournalRequest and fetches data through ViewModel.service, unless
 * an audit journal has no event-type filter. The data goes into the JournalReportViewModel in
 * ReportView, and the filter rows are then saved to a settings file. ReportView is shared state:
 * filter setup reads its columns, and OverlayText and SortedColumns pass straight through to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Lantevan.WinNcc.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Модель представления элемента журнала в Winncc.exe (для <see cref="JournalView"/>).
    /// </summary>
    public partial class JournalDetailsViewModel : DtoObjectViewModel
    {
        #region Поля и свойства

        /// <summary>
        /// Сервис работы с диалоговыми окнами.
        /// </summary>
        private IDialogService DialogService
        {
            get
            {
                // The service is resolved from the container on every access, not cached.
                return ModelsFactory.Container.Resolve<IDialogService>();
            }
        }

        /// <summary>
        /// Элементы связанные с фильтрами журнала.
        /// </summary>
        public ICollection<BaseJournalFilterRowViewModel> FilterRows { get; private set; }

        /// <summary>
        /// Команда обновления журнала с заданными фильтрами.
        /// </summary>
        private readonly DelegateCommand updateReport = new DelegateCommand();

        /// <summary>
        /// Хэш-код модели данных журнала.
        /// </summary>
        private string ModelHash
        {
            get
            {
                // Fixed key that forms the first part of the settings file name, so other journal
                // models get separate files.
                return "92C77521-C2AE-450F-91DD-664E2078420A";
            }
        }

        /// <summary>
        /// Текст накладываемый на таблицу, при частичной или неполной загрузке данных.
        /// </summary>
        public string OverlayText
        {
            get
            {
                // Computed by ReportView, so the refresh raises a change notice for it after the
                // rows are updated.
                return ReportView.OverlayText;
            }
        }

        /// <summary>
        /// Модель представления отчета журнала.
        /// </summary>
        public JournalReportViewModel ReportView { get; private set; }

        /// <summary>
        /// Команда сброса фильтров журналов.
        /// </summary>
        private readonly DelegateCommand resetFilters = new DelegateCommand();

        /// <summary>
        /// Колонки из журнала сортируемые по порядку.
        /// </summary>
        public IEnumerable SortedColumns
        {
            get
            {
                return ReportView.SortedColumns;
            }
        }

        /// <summary>
        /// Команда сброса фильтров журналов.
        /// </summary>
        public DelegateCommand ResetFilters
        {
            get
            {
                return resetFilters;
            }
        }

        /// <summary>
        /// Команда обновления журнала с заданными фильтрами.
        /// </summary>
        public DelegateCommand UpdateReport
        {
            get
            {
                return updateReport;
            }
        }
        #endregion Поля и свойства

        #region Конструкторы класса

        /// <summary>
        /// Инициализирует новый объект класса <see cref="JournalDetailsViewModel"/>.
        /// </summary>
        /// <param name="dto">DTO объект элемента журнала.</param>
        public JournalDetailsViewModel(JournalDto dto)
            : base(dto)
        {
            ViewModelTemplate = "JournalPresenterTemplate";
            // ReportView must exist before the filter rows are built, because
            // AdoptRecordDateColumnDescription reads ReportView.Columns.
            ReportView = new JournalReportViewModel(dto);          
            this.FilterRows = new List<BaseJournalFilterRowViewModel>();
            this.InitializeFilterRows();
            this.InitializeCommands();          
            // The first load goes through the command, so constructing the model also queries the
            // service and writes the settings file.
            this.UpdateReport.Execute(null);
        }

        #endregion Конструкторы класса

        #region Методы и обработчики событий

        /// <summary> 
        /// Проверяет, содержит ли данный типа <see cref="AuditJournalDto"/>.
        /// </summary>
        public bool ContainsAudit()
        {
            // Tests the runtime type of the wrapped DTO, not the declared type.
            return Context.Value is AuditJournalDto;
        }

        /// <summary>
        /// Проверяет, содержит ли данный типа <see cref="EnvelopeJournalDto"/>.
        /// </summary>
        public bool ContainsEnvolopes()
        {
            return Context.Value is EnvelopeJournalDto;
        }

        /// <summary>
        /// Загружает данные о настройках для фильтров.
        /// </summary>
        protected IEnumerable<BaseJournalFilterRowViewModel> LoadFilterDataSettings()
        {
            // Returns whatever the helper finds under the per-journal file name.
            // InitializeFilterRows treats null as no saved rows.
            return ApplicationSettingsHelper.LoadBinarySettings<ICollection<BaseJournalFilterRowViewModel>>(this.GetSettingFileName());
        }

        /// <summary>
        /// Сохраняет данные о настройках для фильтров.
        /// </summary>
        protected void SaveFilterDataSettings()
        {
            // Writes the current rows, including their filter values, so the next session restores
            // them.
            ApplicationSettingsHelper.SaveBinarySettings(this.FilterRows, this.GetSettingFileName());
        }

        /// <summary>
        /// Relabels the RecordDate filter row with the grid column's display name. For example, a
        /// column DisplayName of "Date" gives "Date:". It does nothing if either the column or the
        /// row is absent.
        /// </summary>
        private void AdoptRecordDateColumnDescription(List<BaseJournalFilterRowViewModel> result)
        {
            GridColumnModel recordDateColumn =
                ReportView.Columns.FirstOrDefault(x => x.Name == "RecordDate");
            if (recordDateColumn == null)
            {
                return;
            }
            BaseJournalFilterRowViewModel recordDateRow =
                result.FirstOrDefault(x => x.PropertyName == "RecordDate");
            if (recordDateRow == null)
            {
                return;
            }
            recordDateRow.Description = string.Format("{0}:", recordDateColumn.DisplayName);
        }

        private string GetSettingFileName()
        {
            // The assembly version is part of the name, so a new build starts from default filters
            // instead of reading older files.
            return string.Format(
                "{0}_{1}_{2}_{3}.xml",
                this.ModelHash,
                Assembly.GetExecutingAssembly().GetName().Version,
                Context.Proxy.Id,
                Context.Proxy.JournalCategory);
        }

        /// <summary>
        /// Инициализирует команды.
        /// </summary>
        private void InitializeCommands()
        {
            // Only clears row values. The report is not refreshed until UpdateReport runs.
            ResetFilters.ExecuteDelegate = param =>
            {
                foreach (var row in FilterRows)
                {
                    row.Reset();
                }
            };
            UpdateReport.ExecuteDelegate = this.UpdateReport_Execute;
        }


        /// <summary>
        /// Создаёт строки фильтров по умолчанию для свойств журнала, участвующих в фильтрации, в порядке их отображения.
        /// </summary>
        /// <returns>Строки фильтров.</returns>
        private IEnumerable<BaseJournalFilterRowViewModel> Initialize()
        {
            var journal = (JournalDto)Context.Value;
            var auditJournal = journal as AuditJournalDto;
            var envelopeJournal = journal as EnvelopeJournalDto;
            var result = new List<BaseJournalFilterRowViewModel>();
            // Only properties flagged IsUsedInFilter are used, taken in ascending Order, which
            // fixes the default row order.
            foreach (var property in journal.Properties.Where(p => p.Value.IsUsedInFilter).OrderBy(p => p.Value.Order))
            {
                var type = Type.GetType(property.Value.PropetyType);
                BaseJournalFilterRowViewModel row;
                if (type == typeof(DateTime))
                {
                    row = new DateJournalFilterRowViewModel { PropertyName = property.Key, PropertyType = type };
                }
                else if (type == typeof(bool))
                {
                    row = new BoolJournalFilterRowViewModel(property.Key);
                }
                else if (type == typeof(string))
                {
                    row = new TextJournalFilterRowViewModel { PropertyName = property.Key, PropertyType = type };
                }
                else if (auditJournal != null && (type == typeof(AuditEventType) || type == typeof(AuditEventGroup)))
                {
                    // Journal-specific types are checked before the generic enum case. Audit event
                    // types and groups get a tree built from the journal's groups, not from the
                    // enum values.
                    row = new TreeViewJournalFilterRowViewModel(property.Key, auditJournal.AuditEventGroups);
                }
                else if (envelopeJournal != null && type == typeof(EnvelopeEventStatus))
                {
                    row = new ComboJournalFilterRowViewModel(property.Key, envelopeJournal.EnvelopeTypes);
                }
                else if (type != null && type.IsEnum)
                {
                    // Any other enum becomes a combo of that enum's values.
                    row = new ComboJournalFilterRowViewModel(property.Key, type);
                }
                else
                {
                    // Properties of unsupported types get no filter row.
                    continue;
                }

                // The journal Id is cast to EnvelopeJournalType for envelope journals and to
                // AuditJournalType otherwise, to look up the label.
                row.Description = string.Format("{0}:", envelopeJournal != null
                    ? JournalReportViewModel.GetRowDescription(property.Key, (EnvelopeJournalType)journal.Id)
                    : JournalReportViewModel.GetRowDescription(property.Key, (AuditJournalType)journal.Id));
                result.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Метод инициализации элементов относящихся к таблице фильтрации журнала.
        /// </summary>
        private void InitializeFilterRows()
        {
            IEnumerable<BaseJournalFilterRowViewModel> all = this.Initialize();
            // Saved rows come first, in their saved order, but only if their property still has a
            // default row. Defaults missing from the file are appended. For example, saved [B, X]
            // with defaults [A, B] gives [saved B, default A], and X is dropped.
            IEnumerable<BaseJournalFilterRowViewModel> ready = this.LoadFilterDataSettings();
            List<BaseJournalFilterRowViewModel> result = new List<BaseJournalFilterRowViewModel>();
            if (ready != null)
            {
                foreach (var item in ready)
                {
                    if (all.Any(i => i.PropertyName == item.PropertyName))
                    {
                        result.Add(item);
                    }
                }
            }
            foreach (var item in all)
            {
                if (!result.Any(i => i.PropertyName == item.PropertyName))
                {
                    result.Add(item);
                }
            }
            // Saved audit-group trees are merged with the freshly built tree from the current
            // journal data.
            foreach (var item in result.OfType<TreeViewJournalFilterRowViewModel>())
            {
                if (item.PropertyType == typeof(AuditEventGroup))
                {
                    var target = all.OfType<TreeViewJournalFilterRowViewModel>().FirstOrDefault(i => i.PropertyName == item.PropertyName);
                    item.Merge(target);
                }
            }
            AdoptRecordDateColumnDescription(result);
            // The list is replaced rather than filled, so the FilterRows reference changes.
            FilterRows = result;
        }

        /// <summary>
        /// Обновляет журнал, в соответствии с установленными фильтрами.
        /// </summary>
        private void UpdateJournal()
        {
            // The request targets the same journal id and category that name the settings file.
            JournalRequest filter = new JournalRequest(Context.Proxy.Id, Context.Proxy.JournalCategory);
            foreach (BaseJournalFilterRowViewModel row in FilterRows)
            {
                BaseMetadata metadata = row.GetPropertyValue();
                // A date row returning null is treated as an invalid range. The message names the
                // row, and the refresh stops without querying.
                if ((row is DateJournalFilterRowViewModel) && metadata == null)
                {
                    // Non-envelope journals pass a null type to the description lookup.
                    EnvelopeJournalType? type = Context.Value is EnvelopeJournalDto ? (EnvelopeJournalType)Context.Proxy.Id : default(EnvelopeJournalType?);
                    Window window = DialogService.GetActiveWindow();
                    CustomMessageBox.Show(string.Format(Resources.LowBorderInHigherThanHighBorder, JournalReportViewModel.GetRowDescription(row.PropertyName, type)), window != null ? window.Title : string.Empty);
                    return;
                }
                if (metadata != null)
                {
                    var @event = metadata as AuditEventTypesMetadata;
                    // An audit event-type filter with an empty selection is left out of the
                    // request, while other metadata is always added.
                    if (@event == null || @event.Value.Length != 0)
                    {
                        filter.FilterProperties.Add(row.PropertyName, metadata);
                    }
                }
            }
            JournalDataDto data;
            // An audit journal with no event-type filter, for example when every event type is
            // unchecked, shows an empty result without calling the service.
            bool stop = Context.Value.DomainType == DomainModel.AuditJournal &&
                            !filter.FilterProperties.Any(i => i.Value is AuditEventTypesMetadata);
            if (stop)
            {
                data = new JournalDataDto();
            }
            else
            {
                data = ViewModel.service.GetJournalData(filter);
            }
            ReportView.UpdateRows(data);
            // The user is warned when 10000 or more filtered rows come back.
            if (data.FilteredJournalRows.Count >= 10000)
            {
                Window window = DialogService.GetActiveWindow();
                CustomMessageBox.Show(Resources.TooManyRowsAreFitToCriterias, window != null ? window.Title : string.Empty);
            }
        }

        /// <summary>
        /// Обновляет журнал, в соответствии с установленными фильтрами.
        /// </summary>
        private void UpdateReport_Execute(object param)
        {
            // UpdateJournal can return early on an invalid date range. The notifications and the
            // save below still run in that case.
            this.UpdateJournal();
            this.Notify("ItemsSource");
            this.Notify(() => this.OverlayText);
            // Saving after every refresh keeps the settings file in step with the last applied
            // filters.
            this.SaveFilterDataSettings();
        }

        #endregion Методы и обработчики событий
    }
}
