/*
 * Shows the nodes of the own network that can take the software update chosen earlier in the
 * wizard, and writes the nodes the user checks into the shared wizard context. The constructor
 * creates the node collection, and InitUpdates attaches a data loader that queries only
 * own-network nodes, along with column-visibility rules used by both the collection and each row
 * view model. On page load the update type taken from the context is passed to the loader and the
 * list is marked for refresh. The AllowNext getter and BeforeMoveToNextPage both copy the checked
 * nodes into SelectedNetworkObjects. ShowAllNetworkNodes switches the loader's mode after asking
 * the user to confirm.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
    /// <summary>
    /// Модель представления страницы 'Узлы' мастера обновления программного обеспечения
    /// </summary>
    public class ShowNetworkNodesForUpdateWizardPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Загрузчик данных для представления
        /// </summary>
        private NetworkNodesForSoftwareUpdateDataLoader dataLoader;
        /// <summary>
        /// Имена колонок, которые будут скрыты
        /// </summary>
        private readonly List<string> hiddenColumnNames = new List<string>
        {
            "SoftwareUpdateStatusDate",
            "InnerNetworkId",
            "NetworkNodeAddress",
            "ObjectDescription"
        };
        /// <summary>
        /// Имена отображаемых колонок
        /// </summary>
        private readonly List<string> visibleColumnNames = new List<string>
        {
            "NodeType",
            "ObjectName",
            "SoftwareUpdateType",
            "SoftwareUpdateVersion",
            "SoftwareUpdateStatus"
        };
        /// <summary>
        /// Значение, указывающее возможность перехода на следующую страницу
        /// </summary>
        private bool allowNext = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        public ShowNetworkNodesForUpdateWizardPageViewModel()
        {
            this.HelpTopicIdentifier = "Updating_Software.htm";

            this.PageTitle = Resources.SpecifyNetworkNodesForSoftwareUpdate;
            this.Description = Resources.SpecifyNetworkNodesThatNeedToUpgradeSoftware;
            this.PageIcon = ResourceHelper.GetResource<ImageSource>("imgUpdateSoft");
            this.ViewModelTemplate = "ShowNetworkNodesForUpdateWizardPageTemplate";
            this.AllowNext = true;

            // The collection has to exist before InitUpdates runs, because InitUpdates configures
            // it and attaches the loader to it.
            this.NetworkNodes =
                new QueryCollectionViewModel<NetworkObjectDto, QueryObject>(
                    ContextFactory.GetContextForDto(null), null);

            this.InitUpdates();
        }

        /// <summary>
        /// Переход на след. экран возможен только если выбрана хотя бы одна запись
        /// </summary>
        public override bool AllowNext {
            get
            {
                // Next is allowed once at least one node is selected. For example, 0 selected
                // gives false and 3 selected gives true.
                var asNext = this.NetworkNodes.SelectedItemsCount > 0;
                // Notification and the context update happen only when the state flips between
                // none selected and some selected. A change from 2 to 3 selected nodes leaves the
                // stored list as it was until BeforeMoveToNextPage runs.
                if (this.allowNext != asNext)
                {
                    this.allowNext = asNext;
                    this.Notify("AllowNext");
                    if (asNext)
                    {
                        // The wizard context is expected to be a
                        // SoftwareUpdateWizardContextDtoModel shared with the previous page.
                        var pageContext = this.PageContext as SoftwareUpdateWizardContextDtoModel;
                        // SelectedItems is enumerated as plain objects and filtered with OfType,
                        // so any item that is not a NetworkObjectDto is dropped from the stored
                        // list.
                        pageContext.SelectedNetworkObjects =
                            (from object sel in this.NetworkNodes.SelectedItems
                             select sel)
                                .OfType<NetworkObjectDto>()
                                .ToList();
                    }
                }
                return this.allowNext;
            }
            set
            {
                // The setter forces the cached value, but the getter recomputes it from the
                // selection count on the next read.
                this.allowNext = value;
                this.Notify("AllowNext");
            }
        }

        /// <summary>
        /// Представление для коллекции узлов сети
        /// </summary>
        public QueryCollectionViewModel<NetworkObjectDto, QueryObject> NetworkNodes { get; private set; }

        /// <summary>
        /// Значение, указывающее режим показа всех узлов сети
        /// </summary>
        public bool ShowAllNetworkNodes
        {
            // The mode is stored on the loader, so it takes effect on the loader's next query.
            get { return this.dataLoader.ShowAllNetworkNodes; }
            set
            {
                bool callback;
                // Turning the mode on needs confirmation because the full list is large. The
                // dialog's answer becomes the new mode, so answering No leaves it off.
                if (value)
                {
                    // Спрашиваем подтверждение на запрос данных, так как этих данных много, и загружаются они долго
                    callback =
                        CustomMessageBox.Show(
                            Resources.ShowNetworkNodesWithInadequateSoftwareUpdates,
                            Resources.SoftwareUpdateViPNetNetwork,
                            MessageBoxButton.YesNo).Value;
                }
                else
                {
                    // Turning the mode off asks nothing.
                    callback = false;
                }

                // A refresh is requested only when the mode actually changes. For example,
                // confirming while the mode is already on triggers no reload.
                if (this.dataLoader.ShowAllNetworkNodes != callback)
                {
                    this.dataLoader.ShowAllNetworkNodes = callback;
                    this.NetworkNodes.NeedsRefresh = true;
                }
            }
        }

        /// <summary>
        /// Действия, которые выполняются перед переходом на следующую страницу
        /// </summary>
        public override void BeforeMoveToNextPage()
        {
            // The selection is copied again here because the AllowNext getter refreshes it only on
            // a zero/non-zero transition, so this is the final, complete list.
            var pageContext = (SoftwareUpdateWizardContextDtoModel)this.PageContext;
            pageContext.SelectedNetworkObjects =
                (from object sel in this.NetworkNodes.SelectedItems
                 select sel)
                         .OfType<NetworkObjectDto>()
                         .ToList();
            // The base call runs after the context holds the final selection.
            base.BeforeMoveToNextPage();
        }

        /// <summary>
        /// Действия при загрузке страницы
        /// </summary>
        protected override void OnPageLoadedProtected()
        {
            // SelectedSoftwareUpdate is set by the previous page's BeforeMoveToNextPage. The
            // loader must receive its type before the refresh below, so the list matches the
            // chosen update.
            this.dataLoader.SoftwareUpdateType =
                (this.PageContext as SoftwareUpdateWizardContextDtoModel).SelectedSoftwareUpdate.SoftwareUpdateType;
            // The list refreshes on every load, so coming back with a different update reloads the
            // nodes.
            this.NetworkNodes.NeedsRefresh = true;
        }

        /// <summary>
        /// Инициализация коллекции представлений для узлов сети
        /// </summary>
        private void InitUpdates()
        {
            this.NetworkNodes.ShowItemsContextMenu = false;

            var queryObject = new QueryObject(DomainModel.NetworkNode, false, false);
            // This filter limits the query to nodes of the own network.
            queryObject.Filters["IsOwnNetwork"] = true;

            // Every row view model the collection creates is passed to SetViewModelProperties.
            this.NetworkNodes.SetViewModelPropertiesDelegate = this.SetViewModelProperties;

            // The loader is kept in a field because ShowAllNetworkNodes and OnPageLoadedProtected
            // change its settings later.
            this.dataLoader = new NetworkNodesForSoftwareUpdateDataLoader(queryObject, ViewModel.service);
            this.NetworkNodes.AddDataLoader(this.dataLoader);

            this.NetworkNodes.SetColumnsDelegate =
                columns =>
                {
                    foreach (var grid in columns)
                    {
                        // The hidden list is checked first, then the visible list, and any other
                        // column becomes invisible. For example, ObjectDescription is hidden,
                        // NodeType is visible, and a column in neither list is invisible.
                        if (this.hiddenColumnNames.Contains(grid.Name))
                        {
                            grid.SetHiddenState();
                        }
                        else
                        {
                            if (this.visibleColumnNames.Contains(grid.Name))
                            {
                                grid.SetVisibleState();
                            }
                            else
                            {
                                grid.SetInvisibleState();
                            }
                        }
                        if (grid.Name.Equals("NodeType"))
                        {
                            // The node type column sorts by NodeTypeSortValue rather than by its
                            // displayed value.
                            grid.SortValuePropertyName = "NodeTypeSortValue";
                        }
                    }
                };
            this.NetworkNodes.ShowColumnsContextMenu = true;
        }

        /// <summary>
        /// Установить свойства для представления
        /// </summary>
        /// <param name="vm">Объект представления</param>
        private void SetViewModelProperties(DtoObjectViewModel vm)
        {
            // Every row view model must be a NetworkNodeInListViewModelBase, otherwise this cast
            // throws InvalidCastException.
            var dtoModel = (NetworkNodeInListViewModelBase)vm;
            // The per-row columns follow the same hidden/visible/invisible rules and NodeType sort
            // property as the collection-level columns.
            dtoModel.SetColumnDelegate = columns =>
                {
                    foreach (var grid in columns)
                    {
                        if (this.hiddenColumnNames.Contains(grid.Name))
                        {
                            grid.SetHiddenState();
                        }
                        else
                        {
                            if (this.visibleColumnNames.Contains(grid.Name))
                            {
                                grid.SetVisibleState();
                            }
                            else
                            {
                                grid.SetInvisibleState();
                            }
                        }
                        if (grid.Name.Equals("NodeType"))
                        {
                            grid.SortValuePropertyName = "NodeTypeSortValue";
                        }
                    }
                };
        }
    }
}
