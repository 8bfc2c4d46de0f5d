/*
 * Lets the user pick trusted networks in a dialog that lists every network except the own one. It
 * pre-ticks the networks whose ids are already in the caller's list. On OK it rewrites that same
 * list in place and then calls the caller's callback. The list is shared: OnViewCollectionUpdated
 * reads it to restore the earlier choice, and ExecuteCommand overwrites it.
 * OnChooseNetworksColumnsDelegate decides which grid columns are shown and which the user may
 * toggle.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда выбора доверенных сетей.
    /// </summary>
    public class SelectTrustedNetworksCommand : CommandBase
    {
        /// <summary>
        /// Обработчик события изменения выбранной сети.
        /// </summary>
        private readonly System.Action onSelectedChangedHandler;

        /// <summary>
        /// Идентификаторы выбранных пользователем сетей.
        /// </summary>
        private readonly List<int> selectedNetworkIdentifiers;

        /// <summary>
        /// Инициализирует экземпляр класса SelectTrustedNetworksCommand.
        /// </summary>
        /// <param name="selectedNetworkIdentifiers">Список идентификаторов выбранных сетей.</param>
        /// <param name="onSelectedChangedHandler">Метод обработки выбора сетей.</param>
        public SelectTrustedNetworksCommand(List<int> selectedNetworkIdentifiers, System.Action onSelectedChangedHandler)
        {
            // The list is kept by reference, not copied. ExecuteCommand clears and refills this
            // same instance, so the caller sees the new selection through its own reference.
            this.selectedNetworkIdentifiers = selectedNetworkIdentifiers;
            this.onSelectedChangedHandler = onSelectedChangedHandler;
        }

        /// <summary>
        /// Обработчик выбора доверенных сетей.
        /// </summary>
        /// <param name="parameter">Параметр команды.</param>
        protected override void ExecuteCommand(object parameter)
        {
            DialogPageViewModel dialogViewModel = new DialogPageViewModel { DialogTitle = Resources.ChooseNetworkObjects };
            dialogViewModel.Size = new System.Windows.Size(600, 400);
            dialogViewModel.MinWidth = 600;
            dialogViewModel.MinHeight = 400;
            var view = new ChooseObjectsViewModel<NetworkDto, QueryObject>(ContextFactory.GetCopyContext())
            {
                GetHashStringDelegate = () => "{90DFA699-B88F-4F5D-A96A-43325840B4C0}",
                Name = Resources.ChooseNetworkObjects,
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelectorForCollectionTemplate",
                Description = Resources.ChooseTrustedNetworks
            };
            // Subscribed before Refresh is called, so an update raised by that load reaches the
            // handler. The handler detaches itself after its first call, so later updates do not
            // re-tick the stored ids over the user's changes.
            view.CollectionUpdated += OnViewCollectionUpdated;
            view.QueryOfDefaultDataLoader = new QueryObject(DomainModel.Network, false, false);
            // The own network is filtered out of the query, so it can never be chosen as a trusted
            // network.
            view.QueryOfDefaultDataLoader.Filters.AddProperty("Id", Service.GetOwnNetwork().Id, FilterOperator.NotEquals);
            view.Refresh();
            dialogViewModel.StatusView = view.StatusView;
            view.SetColumnsDelegate = OnChooseNetworksColumnsDelegate;
            dialogViewModel.ContextView = view;
            // OK stays disabled while nothing is ticked, so the dialog cannot be confirmed with
            // zero networks through OK.
            dialogViewModel.OkCommand.CanExecuteDelegate = o1 => view.SelectedItemsCount > 0;
            // Only a true result applies the choice. A false or null result leaves the list
            // unchanged and skips the callback.
            if (DialogService.ShowDialog(dialogViewModel) == true)
            {
                // The list is cleared and refilled instead of replaced because the field is
                // readonly and shared with the caller. For example, a list of {3, 7} with networks
                // 7 and 9 ticked becomes {7, 9}, and then the callback runs.
                selectedNetworkIdentifiers.Clear();
                var selectedIdentifiers =
                    view.SelectedItemContexts.OfType<DtoObjectViewModel>().Select(x => (int)x.DtoProxy.Id).ToList();
                selectedNetworkIdentifiers.AddRange(selectedIdentifiers);
                onSelectedChangedHandler();
            }
        }

        /// <summary>
        /// Обрабатывает изменение содержимого коллекции объектов.
        /// Выделяет элементы, совпадающие по идентификатору с сохранёнными идентификаторами сетей.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnViewCollectionUpdated(object sender, CollectionUpdatedEventArgs e)
        {
            var view = sender as ICollectionViewModel;
            try
            {
                // Items are matched by Context.Value.Id against the stored ids. With stored ids
                // {4} and loaded items 2, 4 and 5, only item 4 gets IsSelected set.
                List<DtoObjectViewModel> items = view.GetFilteredObjects().OfType<DtoObjectViewModel>().Where(
                    item => selectedNetworkIdentifiers.Contains(item.Context.Value.Id)).ToList();
                foreach (DtoObjectViewModel dtoObjectViewModel in items)
                {
                    dtoObjectViewModel.IsSelected = true;
                }
            }
            finally
            {
                // Detaching happens in finally, so it still happens if selection throws. This
                // keeps the handler to a single run for the view created in this execution.
                view.CollectionUpdated -= OnViewCollectionUpdated;
            }
        }

        /// <summary>
        /// Позволяет сконфигурировать отображение колонок в компоненте выбора сетей.
        /// </summary>
        /// <param name="collection">Коллекция колонок.</param>
        private void OnChooseNetworksColumnsDelegate(ColumnModelCollection collection)
        {
            // Each column gets one of four treatments by name. The first group is hidden, and the
            // second is visible with its visibility locked. "Number" is visible but can still be
            // toggled, and every other column is made invisible.
            foreach (GridColumnModel column in collection)
            {
                if (new[]
                        {
                            "NetworkDescription", // Описание сети
                            "MaxVer", // Версия ПО
                            "SoftwareType" // Тип ПО
                        }.Contains(column.Name))
                {
                    column.SetHiddenState();
                }
                else if (new[]
                                {
                                    "NetworkType", // Тип сети
                                    "NetworkName" // Имя сети
                                }.Contains(column.Name))
                {
                    column.SetVisibleState();
                    // Type and name columns cannot be switched off by the user.
                    column.CanChangeVisibility = false;
                }
                else if (new[]
                                {
                                    "Number" // Номер
                                }.Contains(column.Name))
                {
                    column.SetVisibleState();
                }
                else
                {
                    // Any column not named above, including columns added later, ends up here.
                    column.SetInvisibleState();
                }
            }
        }
    }
}
