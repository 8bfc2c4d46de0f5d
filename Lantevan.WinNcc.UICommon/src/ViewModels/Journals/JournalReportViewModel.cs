/*
 * Drives the report grid for one journal: columns are built from the journal's property keys and
 * merged with column settings saved in an XML file, while rows arrive through UpdateRows as
 * dynamic JournalRowDtoProxy wrappers. Settings are loaded in the constructor and whenever the
 * view becomes visible, and saved when it is hidden, under a file name made of ModelHash and the
 * executing assembly's version. Column headers come from the two GetRowDescription overloads,
 * chosen by whether the journal is an envelope or an audit journal, with the journal's Id cast to
 * the matching type enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Its model context is created with null; the journal dto passed to the constructor is the
    /// source of both columns and rows.
    /// </summary>
    public class JournalReportViewModel : BaseViewModel<JournalPropertyCollection>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public JournalReportViewModel(JournalDto journalDto)
            : base(new ModelContextBase<JournalPropertyCollection>(null))
        {
            // The dto must be stored before LoadDataSettings runs, because ModelHash and
            // InitializeColums both read it.
            this.journalDto = journalDto;
            ViewModelTemplate = "JournalReportCollectionTemplate";

            LoadDataSettings();
        }

        /// <summary>
        /// Перечень Columns.
        /// </summary>
        public ColumnModelCollection Columns { get; protected set; }

        /// <summary>
        /// Коллекция отфильтрованных свойств журнала.
        /// </summary>
        public JournalPropertyCollection FilteredItems
        {
            get { return filteredItems; }
            private set
            {
                filteredItems = value;
                Notify("FilteredItems");
            }
        }

        public string ModelHash
        {
            get
            {
                // The hash is the journal Id followed by a fixed suffix, so an envelope journal
                // and an audit journal with the same Id share one settings file; Id 5 gives "5-"
                // plus the suffix.
                return string.Format("{0}-3F16ADAD-0BA3-4AC6-B61B-27B12C757BCF",
                    journalDto.Id); //hash отчетов одинковы для журнала пакетов и событий
            }
        }

        public string OverlayText
        {
            get { return overlayText; }
            private set
            {
                overlayText = value;
                Notify("OverlayText");
            }
        }

        /// <summary>
        /// комманда сохранения настроек отчета в другом файле
        /// </summary>
        public Action<string> SaveDataDelegate { get; set; }

        /// <summary>
        /// Возвращает отсортированный список заголовков колонок
        /// </summary>
        public IEnumerable SortedColumns
        {
            get
            {
                // Deferred query over the current Columns: each enumeration filters again to the
                // columns offered in the context menu and orders them by DisplayIndex.
                return Columns
                    .Where(item => item.ShowInContextMenu)
                    .OrderBy(col => col.DisplayIndex);
            }
        }

        /// <summary>
        /// Возващает описание по указанному полю.
        /// </summary>
        public static string GetRowDescription(string propertyName, EnvelopeJournalType? type = null)
        {
            // Two field names get type-dependent text before the generic lookup. For RecordDate,
            // ReceiveNetworkInformation gives ReceiveDate, RequestForCertificatePublishing or
            // RequestFromRegistrationCenter give ReceiveDate2, and any other type, null included,
            // gives SendDate.
            switch (propertyName)
            {
                case "NodeName":
                    return type == EnvelopeJournalType.RequestFromRegistrationCenter
                        ? Resources.RegistrationCenterNodeName
                        : Resources.NodeName;
                case "RecordDate":
                    return type == EnvelopeJournalType.ReceiveNetworkInformation
                        ? Resources.ReceiveDate
                        : type != EnvelopeJournalType.RequestForCertificatePublishing &&
                          type != EnvelopeJournalType.RequestFromRegistrationCenter
                            ? Resources.SendDate
                            : Resources.ReceiveDate2;
            }

            // Other names resolve through the ResourceDescriptionAttribute on the public static
            // field of JournalProperties with the same name; an unknown name or a field without
            // the attribute yields an empty string, and only the first attribute found is used.
            var memberInfo = typeof(JournalProperties).GetField(propertyName, BindingFlags.Public | BindingFlags.Static);
            if (memberInfo == null)
                return string.Empty;

            var descriptor =
                memberInfo.GetCustomAttributes(typeof(ResourceDescriptionAttribute), false)
                    .OfType<ResourceDescriptionAttribute>()
                    .FirstOrDefault();

            return descriptor != null ? descriptor.Description : string.Empty;
        }
        /// <summary>
        /// Возващает описание по указанному полю.
        /// </summary>
        public static string GetRowDescription(string propertyName, AuditJournalType? type = null)
        {
            switch (propertyName)
            {
                // Only SourceIdentifierString depends on the audit type: NetworkInteraction gives
                // NetworkNumber2, any other value or null gives objectIdentifier; every other name
                // falls through to the JournalProperties lookup below.
                case "SourceIdentifierString":
                    return type == AuditJournalType.NetworkInteraction 
                        ? Resources.NetworkNumber2 
                        : Resources.objectIdentifier  ;
                       
            }

            var memberInfo = typeof (JournalProperties).GetField(propertyName, BindingFlags.Public | BindingFlags.Static);
            if (memberInfo == null)
                return string.Empty;

            var descriptor =
                memberInfo.GetCustomAttributes(typeof (ResourceDescriptionAttribute), false)
                    .OfType<ResourceDescriptionAttribute>()
                    .FirstOrDefault();

            return descriptor != null ? descriptor.Description : string.Empty;
        }

        /// <summary>
        /// Обновляет данные журнала.
        /// </summary>
        /// <param name="data"> Данные журнала, необходимые для обновления. </param>
        public void UpdateRows(JournalDataDto data)
        {
            // Rows are gathered in a fresh collection and assigned in one step, so the view gets
            // one change notification per update instead of one per row.
            var collection = new JournalPropertyCollection();
            foreach (var item in data.FilteredJournalRows)
            {
                collection.Add(new JournalRowDtoProxy(journalDto, item));
            }
            FilteredItems = collection;

            // Set on every update, also when rows were found; the text depends on
            // ExistJournalRows, not on whether FilteredJournalRows was empty.
            OverlayText = data.ExistJournalRows
                ? Resources.RecordsNotFound
                : Resources.RecordsNotFound2;
        }
        protected override void IsVisibleChangedProtected(bool value)
        {
            // Showing the view rebuilds Columns from the saved file and the journal's current
            // properties; hiding it writes the current layout back.
            if (value)
            {
                LoadDataSettings();
            }

            if (!value)
            {
                SaveDataSettings();
            }
        }

        /// <summary>
        /// Сохраняет настройки отчета
        /// </summary>
        protected void SaveDataSettings()
        {
            if (!string.IsNullOrEmpty(ModelHash))
            {
                // OrderBy is deferred but bound to the old collection instance, so replacing
                // Columns on the next line does not empty its source; the new collection holds the
                // columns in display order, and that order is what gets written.
                var orderedColumns = Columns.OrderBy(i => i.DisplayIndex);

                Columns = new ColumnModelCollection();
                foreach (var column in orderedColumns)
                {
                    Columns.Add(column);
                }

                // The assembly version is part of the name, so each build version reads and writes
                // its own file, shaped as "{hash}_{version}.xml".
                var settingsName = string.Format("{0}_{1}.xml", ModelHash, Assembly.GetExecutingAssembly().GetName().Version);
                ApplicationSettingsHelper.SaveXamlSettings<ColumnModelCollection>(Columns, settingsName);
            }
        }

        /// <summary>
        /// Builds one column per journal property key, in the order of journalDto.Properties. Every
        /// column starts with ShowInContextMenu set and the report header template; the switch then
        /// adjusts known keys, and unlisted keys keep these defaults.
        /// </summary>
        private ColumnModelCollection InitializeColums()
        {
            var cols = new ColumnModelCollection();

            EnvelopeJournalType? envelopType = null;
            AuditJournalType? auditType = null;

            // The journal Id doubles as its type: any dto that is not an EnvelopeJournalDto is
            // treated as an audit journal, so exactly one of the two nullables gets a value.
            if (journalDto is EnvelopeJournalDto)
            {
                envelopType = (EnvelopeJournalType)journalDto.Id;
            }
            else
            {
                auditType = (AuditJournalType)journalDto.Id;
            }

            foreach (var p in journalDto.Properties)
            {
                var description = envelopType.HasValue ? GetRowDescription(p.Key, envelopType) : GetRowDescription(p.Key, auditType);
                
                var gridColumn = new GridColumnModel
                {
                    DisplayName = description,
                    Name = p.Key,
                    ShowInContextMenu = true,
                    HeaderTemplate = "JournalReportHeaderTemplate"
                };

                switch (p.Key)
                {
                    case "SourceName":
                        {
                            gridColumn.TemplateName = "SourceNameTemplate";
                            break;
                        }
                    case "ObjectType":
                        {
                            // ObjectType is hidden, locked and left out of the context menu, so
                            // the user cannot bring it back.
                            gridColumn.IsVisible = false;
                            gridColumn.CanChangeVisibility = false;
                            gridColumn.ShowInContextMenu = false;
                            break;
                        }
                    case "ParticipantsCount":
                    case "EventId":
                    case "Id":
                        {
                            // Hidden and dropped from the context menu, while CanChangeVisibility
                            // is left at its default.
                            gridColumn.IsVisible = false;
                            gridColumn.ShowInContextMenu = false;
                            break;
                        }
                    case "ContentLength":
                        {
                            // ContentLength starts hidden but stays in the context menu, so the
                            // user can show it.
                            gridColumn.IsVisible = false;
                            gridColumn.ShowInContextMenu = true;
                            break;
                        }
                    case "HasEnvelopeContent":
                        {
                            gridColumn.TemplateName = "JournalLinkTemplate";
                            break;
                        }
                    case "ParticipantName":
                        {
                            gridColumn.TemplateName = "ParticipantTemplate";
                            break;
                        }
                    case "ParticipantIdentifier":
                    case "SourceIdentifier":
                        {
                            // continue skips cols.Add, so these two keys get no column at all.
                            continue;
                        }
                    case "NodeIdentifier":
                    case "TransportName":
                        {
                            gridColumn.IsVisible = false;
                            break;
                        }
                    case "SourceIdentifierString":
                        {
                            // Shown only for audit journals of type NetworkInteraction; for
                            // envelope journals auditType is null and the column starts hidden.
                            gridColumn.IsVisible = auditType != null && auditType == AuditJournalType.NetworkInteraction;
                            break;
                        }
                    case "ParticipantIdentifierString":
                        {
                            gridColumn.IsVisible = false;
                            break;
                        }
                    case "ParticipantDomainModel":
                        {
                            gridColumn.IsVisible = false;
                            gridColumn.ShowInContextMenu = false;
                            break;
                        }
                }

                cols.Add(gridColumn);
            }

            return cols;
        }

        /// <summary>
        /// Загружает настройки отчета
        /// </summary>
        private void LoadDataSettings()
        {
            // Columns is reset first; if no settings file loads, it is replaced by freshly
            // initialized columns.
            Columns = new ColumnModelCollection();
            var settingsName = string.Format("{0}_{1}.xml", ModelHash,Assembly.GetExecutingAssembly().GetName().Version);
            var cols = ApplicationSettingsHelper.LoadXamlSettings<ColumnModelCollection>(settingsName);
            if (cols != null)
            {
                // Saved columns are kept, in saved order and with their saved settings and header
                // text, only if the journal still has that key; current keys missing from the file
                // are then appended. Saved [A, B, X] with current [A, B, C] gives saved A, saved
                // B, new C, and X is dropped.
                var initializedColums = InitializeColums();

                foreach (var oldColumn in cols)
                {
                    if (initializedColums.Any(i => i.Name == oldColumn.Name))
                    {
                        Columns.Add(oldColumn);
                    }
                }

                foreach (var curColumn in initializedColums)
                {
                    if (!Columns.Any(i => i.Name == curColumn.Name))
                    {
                        Columns.Add(curColumn);
                    }
                }
            }
            else
            {
                Columns = InitializeColums();
            }
        }

        private readonly JournalDto journalDto;
        /// <summary>
        /// Starts as an empty collection, so bindings have a collection before the first
        /// UpdateRows.
        /// </summary>
        private JournalPropertyCollection filteredItems = new JournalPropertyCollection();

        private string overlayText;
    }
}
