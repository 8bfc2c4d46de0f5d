/*
 * Builds the base view model that shows license properties as grid rows, sorted and grouped by
 * category, with a column layout saved per data model. The constructor stores the licenses, roles
 * and categories. RefreshContext then builds a LicensePropertyCollection into Context and feeds it
 * to LicenseRowsViewSource. After that, LoadDataSettings builds Columns from the first row's
 * descriptors. Layouts are stored in an XML file named after ModelHash and the executing assembly
 * version: a new hash reloads columns, and SaveDataSettings writes them back. Setting Filter swaps
 * the view source for ApplyFilter's result, and SaveChangesFromView copies edited row values back
 * onto the matching Licenses entries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.UICommon.ViewModels.License
{
    /// <summary>
    /// Базовая модель представления отображения информации о лицензии 
    /// </summary>
    public abstract class BaseLicenseInformationViewModel : BaseViewModel<LicensePropertyCollection>
    {        
        #region Fields
        private string filter;
        private string modelHash;

        /// <summary>
        /// Raised for every PropertyChanged of any row created by RefreshContext, with that row as
        /// sender.
        /// </summary>
        public event PropertyChangedEventHandler LicenseChanged;
        #endregion

        /// <summary>
        /// Инициализация модели представления данных о лицензии
        /// </summary>
        /// <param name="licenses">Информация о лицензиях</param>
        /// <param name="roles">Назначение ролей</param>
        /// <param name="categories">Категории</param>
        protected BaseLicenseInformationViewModel(IEnumerable<LicenseInfoDescription> licenses, IEnumerable<AppliedTaskDto> roles, IEnumerable<LicenseCategory> categories = null)
            : base(new ModelContextBase<LicensePropertyCollection>(null))
        {
            Columns = new ColumnModelCollection();
            Licenses = licenses;
            Roles = roles;
            Categories = categories;
            ViewModelTemplate = "HierarchicalLicenseInformationTemplate";
            LicenseRowsViewSource = new CollectionViewSource();
            // RefreshContext has to run before LoadDataSettings because column initialization
            // reads the first row of Context.Value. ModelHash is still null at this point, so this
            // call always builds fresh columns instead of loading a saved layout.
            RefreshContext();            
            LoadDataSettings();
        }
        
        /// <summary>
        /// Можно отображать кнопку для переключения видимости колонок
        /// </summary>
        public virtual bool CanBeFrozen
        {
            get
            {
                // The base model never offers column freezing; derived models can override this to
                // return true.
                return false;
            }
        }

        /// <summary>
        /// Модели колонок грида
        /// </summary>
        public ColumnModelCollection Columns { get; protected set; }

        /// <summary>
        /// Строка фильтрации
        /// </summary>
        /// <remarks>Фильтруются только строки у которых IsVisible == true</remarks>
        public string Filter
        {
            get
            {
                return filter;
            }

            set
            {
                filter = value;
                // The base ApplyFilter returns the whole Context.Value, so the filter text only
                // narrows rows in overriding classes.
                Collection<CustomLicenseProperty> collection = ApplyFilter();
                LicenseRowsViewSource.Source = collection;
                // Sorting and grouping are re-added after the source swap, so the new collection
                // is ordered and grouped the same way as in RefreshContext.
                SetSorting();
                SetGrouping();
                Notify(() => Context);
            }
        }

        /// <summary>
        /// Общая информация о степени заполнения лицензии
        /// </summary>
        public string Information
        {
            get;
            set;
        }

        /// <summary>
        /// Коллекция строк в источнике данных
        /// </summary>
        public CollectionViewSource LicenseRowsViewSource
        {
            get;
            set;
        }

        /// <summary>
        /// Хеш модели данных
        /// </summary>
        public string ModelHash
        {
            get
            {
                return modelHash;
            }

            set
            {
                // An unchanged hash returns early. A new hash rebuilds Columns from that hash's
                // saved file, so unsaved column changes under the old hash are dropped.
                if (modelHash == value)
                {
                    return;
                }

                modelHash = value;
                LoadDataSettings();
            }
        }

        /// <summary>
        /// Категории
        /// </summary>
        protected IEnumerable<LicenseCategory> Categories { get; set; }

        /// <summary>
        /// Информация о лицензиях
        /// </summary>
        protected IEnumerable<LicenseInfoDescription> Licenses { get; set; }

        /// <summary>
        /// Назначение ролей
        /// </summary>
        protected IEnumerable<AppliedTaskDto> Roles { get; set; }

        /// <summary>
        /// Отфильтровать строки
        /// </summary>
        public virtual Collection<CustomLicenseProperty> ApplyFilter()
        {
            return Context.Value;
        }

        /// <summary>
        /// Обновить контекст
        /// </summary>
        public void RefreshContext()
        {
            // Every call builds a new row collection, replacing the previous rows.
            Context.Value = new LicensePropertyCollection(Licenses, Roles, Categories);

            foreach (CustomLicenseProperty licProp in Context.Value)
            {
                // The row is registered with the weak PropertyChangedEventManager with this model
                // as listener; an empty property name means changes to any property are delivered.
                PropertyChangedEventManager.AddListener(licProp, this, string.Empty);
                // This lambda forwards each row change to LicenseChanged subscribers, separately
                // from the weak listener above.
                licProp.PropertyChanged += (sender, args) =>
                {
                    if (LicenseChanged != null)
                    {
                        LicenseChanged(sender, args);
                    }
                };
            }

            LicensePropertyCollection rows = Context.Value;
            SetRows(rows);
            SetSorting();
            SetGrouping();
            Notify(() => Context);
        }

        /// <summary>
        /// Инициализация
        /// </summary>
        public virtual void ReInitializeContext()
        {
            RefreshContext();
        }

        /// <summary>
        /// Инициализация колонок
        /// </summary>        
        protected virtual ColumnModelCollection InitializeColums()
        {
            // Column descriptors come only from the first row. An empty collection makes First
            // throw InvalidOperationException.
            var propsDescriptors = Context.Value.First().Properties;
            var columns = new ColumnModelCollection();
            int displayIndex = 0;
            foreach (LicensePropertyDescriptor propDesc in propsDescriptors)
            {
                // Category, Order and descriptors with IsVisible false get no column. Because
                // displayIndex only advances for added columns, indices stay contiguous from 0.
                // For example, descriptors Category, Name, LicenseObjectId give Name index 0 and
                // LicenseObjectId index 1.
                if (propDesc.Name == "Category" || propDesc.Name == "Order" || !propDesc.IsVisible)
                {
                    continue;
                }

                GridColumnModel gridColumn;
                // The Name column gets its own cell template and is always visible. Its
                // CanChangeVisibility expression evaluates to false, so the user cannot hide it.
                if (propDesc.Name == "Name")
                {
                    gridColumn = new GridColumnModel
                    {
                        Name = propDesc.Name,
                        DisplayName = propDesc.DisplayName,
                        IsEditable = !propDesc.IsReadOnly,
                        IsFrozen = propDesc.LicenseInfoType == LicenseInfoType.None,
                        EditorTemplate = "CellEditingTemplateWithNumericUpDown",
                        TemplateName = "LicenseObjectNameCellTemplate",
                        CanChangeVisibility = propDesc.Name != "Name",
                        IsVisible = true,
                        DisplayIndex = displayIndex,
                        HeaderTemplate = GetHeaderTemplate(propDesc.LicenseInfoType),
                        Width = DataGridLength.Auto
                    };
                }
                else
                {
                    // Every other column can be hidden by the user, and LicenseObjectId starts
                    // hidden. IsFrozen is set only for descriptors of type None.
                    gridColumn = new GridColumnModel
                    {
                        Name = propDesc.Name,
                        DisplayName = propDesc.DisplayName,
                        IsEditable = !propDesc.IsReadOnly,
                        IsFrozen = propDesc.LicenseInfoType == LicenseInfoType.None,
                        EditorTemplate = "CellEditingTemplateWithNumericUpDown",
                        TemplateName = "DefaultLicenseCellTemplate",
                        CanChangeVisibility = propDesc.Name != "Name",
                        IsVisible = propDesc.Name != "LicenseObjectId",
                        DisplayIndex = displayIndex,
                        HeaderTemplate = GetHeaderTemplate(propDesc.LicenseInfoType),
                        Width = DataGridLength.Auto
                    };
                }
                
                displayIndex++;
                columns.Add(gridColumn);
            }
            return columns;
        }

        /// <summary>
        /// Загрузка настроек
        /// </summary>
        protected void LoadDataSettings()
        {
            Columns = new ColumnModelCollection();

            // The name has the form "{ModelHash}_{assembly version}.xml". A changed assembly
            // version therefore finds no earlier saved layout and falls back to freshly built
            // columns.
            string filename = string.Format("{0}_{1}.xml", ModelHash, Assembly.GetExecutingAssembly().GetName().Version);
            
            // A null or empty hash skips loading entirely and leads to freshly built columns.
            ColumnModelCollection loadColumns = string.IsNullOrEmpty(ModelHash) ? null : ApplicationSettingsHelper.LoadXamlSettings<ColumnModelCollection>(filename);
            if (loadColumns != null)
            {
                var curColumn = InitializeColums();

                // удаляем случайно добавленные старые колонки
                foreach (GridColumnModel oldColumn in loadColumns)
                {
                    // Saved columns are kept in their saved order and settings only if a current
                    // column has the same name. For example, saved A, B, Z against current A, B, C
                    // keeps A and B.
                    if (curColumn.Any(i => i.Name == oldColumn.Name))
                    {
                        Columns.Add(oldColumn);
                    }
                }

                // добавляем случайно удаленные колонки
                foreach (GridColumnModel columnModel in curColumn)
                {
                    // Current columns absent from the saved layout are appended with default
                    // settings. Continuing the example, C is added after A and B, giving A, B, C.
                    if (!Columns.Any(i => i.Name == columnModel.Name))
                    {
                        Columns.Add(columnModel);
                    }
                }
            }
            else
            {
                Columns = InitializeColums();
            }
        }

        /// <summary>
        /// Сохранить изменения в лицензии, пришедших из представления
        /// </summary>
        protected void SaveChangesFromView()
        {
            if (Context.Value == null)
            {
                return;
            }

            // Each pair is keyed by license name. Its value goes to the first entry in Licenses
            // with that Name, and First throws if no entry matches.
            foreach (var pair in Context.Value.GetLicenses(false))
            {
                var licInfo = Licenses.First(item => item.Name == pair.Key);
                licInfo.LicenseInfo = pair.Value;
            }
        }

        /// <summary>
        /// Сохранить настройки
        /// </summary>
        protected void SaveDataSettings()
        {
            if (!string.IsNullOrEmpty(ModelHash))
            {
                // The deferred OrderBy holds the previous collection instance. Enumerating it
                // after Columns is reassigned still reads the old columns, and the saved file
                // lists them in DisplayIndex order.
                var temp = Columns.OrderBy(i => i.DisplayIndex);
                Columns = new ColumnModelCollection();

                foreach (var item in temp)
                {
                    Columns.Add(item);
                }

                string filename = string.Format("{0}_{1}.xml", ModelHash, Assembly.GetExecutingAssembly().GetName().Version);                
                ApplicationSettingsHelper.SaveXamlSettings(Columns, filename);
            }
        }

        private string GetHeaderTemplate(LicenseInfoType licenseInfoType)
        {
            // Dependent and Own license types get distinct header templates; any other type gets
            // an empty template name.
            switch (licenseInfoType)
            {
                case LicenseInfoType.Dependent:
                    return "DependentNetworkCellHeaderTemplate";
                case LicenseInfoType.Own:
                    return "OwnNetworkNetworkCellHeaderTemplate";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Установка категорий таблицы
        /// </summary>
        private void SetGrouping()
        {
            // Clearing first keeps repeated calls from Filter and RefreshContext from stacking
            // duplicate group descriptions.
            LicenseRowsViewSource.GroupDescriptions.Clear();
            LicenseRowsViewSource.GroupDescriptions.Add(new
                PropertyGroupDescription("Category"));
        }

        /// <summary>
        /// Устанавливает содержимое таблицы
        /// </summary>
        private void SetRows(LicensePropertyCollection rows)
        {
            LicenseRowsViewSource.Source = rows;
        }

        /// <summary>
        /// Установка сортировки таблицы
        /// </summary>
        private void SetSorting()
        {
            LicenseRowsViewSource.SortDescriptions.Clear();
            // Rows are ordered by Category first, then Order, then LicenseObjectId, then
            // AttributesSummary. Each later key only breaks ties left by the earlier ones.
            LicenseRowsViewSource.SortDescriptions.Add(new
                SortDescription("Category", ListSortDirection.Ascending));
            LicenseRowsViewSource.SortDescriptions.Add(new
                SortDescription("Order", ListSortDirection.Ascending));
            LicenseRowsViewSource.SortDescriptions.Add(new
                SortDescription("LicenseObjectId", ListSortDirection.Ascending));
            LicenseRowsViewSource.SortDescriptions.Add(new
                SortDescription("AttributesSummary", ListSortDirection.Ascending));
        }
    }
}
