/*
 * Lets the user pick network nodes for a bulk operation from a filterable list. The chooser base
 * class loads the objects, and this view model adds a search box child view, a common filter
 * switch with its text, and flags that show or hide the filter panels. Changing the filter switch
 * or its text marks the list for reload. A column delegate fixes which columns are shown, their
 * order and which ones the user may toggle.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.ModelContracts;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления массовой операции с объектами сетей
    /// </summary>
    public class MassOperationWithNetworkNodesViewModel : ChooseObjectsViewModel<NetworkObjectDto, QueryObject>
    {
        /// <summary>
        /// Backing field for CommonFilter; the setter also writes the inverse to the data loader.
        /// </summary>
        private bool commonFilter;
        
        private string commonFilterText;

        private bool showAdditionalParameters;

        /// <summary>
        /// Starts as true, so the common filter is visible until it is turned off.
        /// </summary>
        private bool showCommonFilter = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Контекст выбранной сети</param>
        public MassOperationWithNetworkNodesViewModel(IModelContext<BaseDto> model)
            : base(model, null)
        {
            // The status view reuses the same model context and is drawn with the search box
            // template.
            StatusView = new DtoObjectViewModel(model)
            {
                ViewModelTemplate = "SearchBoxTemplate"
            };

            // Registered as a child so that it shares the lifetime and updates of this view model.
            AddChildView(StatusView);

            // The base class calls this delegate on its column collection, so the column layout
            // below takes effect whenever columns are set up.
            SetColumnsDelegate = SetColumnsProperties;
        }

        /// <summary>
        /// Дополнительые параметры фильтрации
        /// </summary>
        public IViewModel AdditionalParametersView { get; set; }

        /// <summary>
        /// Общий фильтр
        /// </summary>
        public bool CommonFilter
        {
            get { return commonFilter; }
            set
            {
                // The loader's boolean filter is the inverse of this flag. When the common filter
                // is on, the boolean filter is off, and the reverse.
                DataLoaderContainer.BooleanFilter = !value;
                commonFilter = value;
                Notify("CommonFilter");
                // Set after the notification so the list reloads with the new filter mode.
                NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Значение общего фильтра
        /// </summary>
        public string CommonFilterText
        {
            get { return commonFilterText; }
            set
            {
                commonFilterText = value;
                Notify("CommonFilterText");
                // Every change to the text, including an empty string, marks the list for reload.
                NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Признак отображения дополнительных параметров
        /// </summary>
        public bool ShowAdditionalParameters
        {
            get { return showAdditionalParameters; }
            set
            {
                showAdditionalParameters = value;
                Notify("ShowAdditionalParameters");
            }
        }

        /// <summary>
        /// Признак отображения общего фильтра
        /// </summary>
        public bool ShowCommonFilter
        {
            get { return showCommonFilter; }
            set
            {
                showCommonFilter = value;
                Notify("ShowCommonFilter");
            }
        }

        /// <summary>
        /// Зарезервированный метод
        /// </summary>
        public override string GetHash()
        {
            // The "Mass." prefix keeps this hash apart from the hash that the base chooser would
            // produce for the same context.
            return "Mass." + base.GetHash();
        }

        /// <summary>
        /// Columns are matched by exact, case-sensitive name. The order comes out as NodeType 0,
        /// ObjectName 1, InnerNetworkId 2, NetworkAddress 3, ReadableSummaryKeyInfoState 4,
        /// ReadableLastStateChange 5 and Description 6.
        /// </summary>
        private void SetColumnsProperties(ColumnModelCollection columnCollection)
        {
            foreach (var column in columnCollection)
            {
                if (column.Name.Equals("NodeType"))
                {
                    column.IsVisible = true;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 0;
                }
                else if (column.Name.Equals("ObjectName"))
                {
                    column.IsVisible = true;
                    // The object name column stays visible and cannot be hidden by the user.
                    column.CanChangeVisibility = false;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 1;
                }
                else if (column.Name.Equals("InnerNetworkId"))
                {
                    // InnerNetworkId and Description start hidden but can be turned on from the
                    // context menu.
                    column.IsVisible = false;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 2;
                }
                else if (column.Name.Equals("NetworkAddress"))
                {
                    column.IsVisible = true;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 3;
                }
                else if (column.Name.Equals("ReadableSummaryKeyInfoState"))
                {
                    column.IsVisible = true;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 4;
                }
                else if (column.Name.Equals("ReadableLastStateChange"))
                {
                    column.IsVisible = true;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 5;
                }
                else if (column.Name.Equals("Description"))
                {
                    column.IsVisible = false;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                    column.DisplayIndex = 6;
                }
                else
                {
                    // Any column not named above is hidden, locked and left out of the context
                    // menu, and its display index is not changed.
                    column.IsVisible = false;
                    column.CanChangeVisibility = false;
                    column.ShowInContextMenu = false;
                }
            }
        }
    }
}
