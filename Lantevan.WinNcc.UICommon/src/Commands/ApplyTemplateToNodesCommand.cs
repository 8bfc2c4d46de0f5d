/*
 * Lets the user pick one template and apply it to the network nodes selected in a list.
 * ExecuteCommand reads the selected nodes and builds a template query from their distinct domain
 * types. It then sets up a single-selection picker inside a dialog page; the OK delegate captured
 * there later validates the chosen template, asks for confirmation and sends the apply request.
 * Before the dialog is shown, the same query is counted on the service, and when it matches
 * nothing only a "not found" message appears. BuildQueryLoader and ShowNotFoundError both depend
 * on the same list of distinct source types.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.QueryObjects;
    using Contracts.Requests;
    using Models;
    using Lantevan.WinNcc.Models;
    using Properties;
    using ViewModels;
    using ViewModels.Dialogs;
    using ViewModels.MessageBoxViewModels;
    using ViewModels.Templates;

    /// <summary>
    ///     Команда применения шаблона к нодам.
    /// </summary>
    [DefaultContextMenuCommand(
        typeof(CoordinatorDto),
        "applyTemplate",
        "",
        "",
        GenericCommandArguments = new[] { typeof(NetworkNodeDto) },
        ParameterType = CommandParameterType.Collection,
        DisplayIndex = 5,
        AddSeparatorAfterSelf = true)]
    [DefaultContextMenuCommand(
        typeof(EndpointDto),
        "applyTemplate",
        "",
        "",
        GenericCommandArguments = new[] { typeof(EndpointDto) },
        ParameterType = CommandParameterType.Collection,
        DisplayIndex = 5,
        AddSeparatorAfterSelf = true)]
    [DefaultContextMenuCommand(
        typeof(WorkstationDto),
        "applyTemplate",
        "",
        "",
        GenericCommandArguments = new[] { typeof(WorkstationDto) },
        ParameterType = CommandParameterType.Collection,
        DisplayIndex = 5,
        AddSeparatorAfterSelf = true)]
    public class ApplyTemplateToNodesCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// Основная команда
        /// </summary>
        /// <param name="parameter">
        /// Параметры команды
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // The parameter is the list view model the menu was invoked on; only its
            // NetworkNodeDto items are taken as targets, and OfType drops any other item types.
            var collectionViewModel = parameter as ICollectionViewModel;

            // The selection is kept as a deferred query, so it is enumerated again, both for the
            // domain types below and for the node Ids inside the OK delegate.
            var selectedNodes = collectionViewModel.SelectedItems.OfType<NetworkNodeDto>();

            //создаем вьюмоделб ограничиваем ее поведение
            var view = new ChooseObjectsViewModel<TemplateContainerDto, QueryObject>(ContextFactory.GetCopyContext())
                           {
                               IsNetworkSelectionEnabled = false,
                               SelectionMode = DataGridSelectionMode.Single
                           };

            // устанавливаем прелоадер и выбираем шаблоны в зависимости от выделенных нод
            var sourceDomainTypes =
                selectedNodes.Select(x => x.DomainType).Distinct().ToList();
            // The loader is assigned before Refresh so the picker's first load already uses the
            // node-type filter; the same query object is reused later for the count check.
            view.QueryOfDefaultDataLoader = BuildQueryLoader(sourceDomainTypes);

            // One distinct type keeps that type; any other count falls back to NetworkNode.
            // Example: two coordinators and one endpoint give [Coordinator, Endpoint], Count 2, so
            // NetworkNode is used for both the request and the "not found" message.
            var domainTypeForNotification =
                    (DomainModel)(sourceDomainTypes.Count == 1
                                      ? (long)sourceDomainTypes.First()
                                      : (long)DomainModel.NetworkNode);

            view.Refresh();
            
            // The picker serves as both the dialog body and its status area.
            var page = new DialogPageViewModel { ContextView = view, StatusView = view.StatusView };
            view.UseCheckingBehavior = false;
            view.Description = Resources.ChooseTemplateToApplyToSelectedNodes;

            page.DialogTitle = Resources.ApplyingTemplate;
            // With accept and cancel hidden, the renamed OK button is the only command on the
            // page.
            page.AcceptCommand.IsVisible = false;
            page.CancelCommand.IsVisible = false;
            page.OkCommand.Name = Resources.ApplyTemplateUnderscore;

            // проверям выбран ли шаблон
            page.OkCommand.CanExecuteDelegate =
                o => view.SelectedItem != null;

            // Runs only when the user presses OK. An invalid template or a declined confirmation
            // returns without setting the dialog result, so the dialog stays open for another
            // choice.
            page.OkCommand.ExecuteDelegate = 
                delegate
                    {
                        // Takes the DTO behind the first selected item context; Single selection
                        // mode allows at most one selected row.
                        var template = view.SelectedItemContexts
                            .OfType<IViewModel>()
                            .Select(v => v.GetContext<BaseDto>().Value)
                            .FirstOrDefault();

                        var templateContainer = template as TemplateContainerDto;

                        // если выбран невалидный шаблон сообщаем и выходим
                        if (!templateContainer.IsValid)
                        {
                            MessageBoxResult(Resources.CanNotApplyInvalidTemplate, Resources.close);
                            return;
                        }
                        
                        // если ответ не положительный то выходим
                        if (!MessageBoxResult(
                            Resources.SelectedTemplateWillBeAppliedToChosenNetworkNodes, 
                            Resources.continueUnderscorePure,
                            true,
                            Resources.cancel))
                        {
                            return;     
                        }

                        // отправляем запрос для применения с типом нотификации 
                        // = всем выбранным нодам или гибридной нотификации
                        var request = new TemplateApplyingRequest(
                            templateContainer.Id, 
                            selectedNodes.Select(m => m.Id),
                            domainTypeForNotification);
                        
                        // The request carries the template Id, the selected node Ids and the
                        // notification domain type; the dialog result becomes true only after this
                        // call has returned.
                        Service.ApplyTemplateToNodes(request);

                        page.SetDialogResut(true);
                    };

            // если нет доступных шаблонов для применения сообщаем соответственно
            if (Service.GetObjectsCountByQuery(view.QueryOfDefaultDataLoader) == 0)
            {
                // The count uses the same query the picker loads, so zero means the picker would
                // list no templates. The message is chosen by domainTypeForNotification, and the
                // dialog is never opened.
                ShowNotFoundError(domainTypeForNotification);
                return;
            }

            // в остальных случаях открываем диалог для выбора шаблона
            DialogService.ShowDialog(page);
        }

        // Builds the TemplateContainer query. A single source type admits templates for that node
        // type plus those for Any, while several types, or none, admit only Any templates.
        // Example: only workstations give NodeType In {Workstation, Any}; workstations plus
        // endpoints give NodeType In {Any}.
        private static QueryObject BuildQueryLoader(List<DomainModel> sourceDomainTypes)
        {           
            var loader = new QueryObject(DomainModel.TemplateContainer);

            if (sourceDomainTypes.Count == 1)
            {
                // Throws ArgumentException for a single type other than Coordinator, Endpoint or
                // Workstation, which ends ExecuteCommand before any dialog is built.
                var nodeType = GetTemplateNodeType(sourceDomainTypes.First());

                loader.Filters.AddProperty(
                    "NodeType",
                    new[] {nodeType, TemplateNodeType.Any},
                    FilterOperator.In);
                return loader;
            }

            loader.Filters.AddProperty("NodeType", new[] { TemplateNodeType.Any }, FilterOperator.In);
            return loader;
        }

        // Maps a node domain type to its template node type; any other value, including
        // NetworkNode itself, has no mapping and throws.
        private static TemplateNodeType GetTemplateNodeType(DomainModel sourceDomainType)
        {
            if (sourceDomainType == DomainModel.Coordinator)
            {
                return TemplateNodeType.Coordinator;
            }

            if (sourceDomainType == DomainModel.Endpoint)
            {
                return TemplateNodeType.Endpoint;
            }

            if (sourceDomainType == DomainModel.Workstation)
            {
                return TemplateNodeType.Workstation;
            }

            throw new System.ArgumentException("Template sourceDomainType");
        }

        /// <summary>
        /// Выводит диалог, в котором необходимо выбрать кнопку, соответствующую сообщению
        /// </summary>
        /// <param name="message">
        /// Сообщение
        /// </param>
        /// <param name="yesButtonText">
        /// Текст кнопки Да
        /// </param>
        /// <param name="isCancelButtonVisible">
        /// Флаг, отображать ли кнопку Отмена
        /// </param>
        /// <param name="cancelButtonText">
        /// Текст кнопки Отмена
        /// </param>
        /// <returns>
        /// Результат диалога
        /// </returns>
        private static bool MessageBoxResult(string message, string yesButtonText, bool isCancelButtonVisible = false, string cancelButtonText = "")
        {
            // The Cancel button appears only when requested, the No button is never shown, and the
            // caption is always the applying-template title.
            var messageBoxViewModel = new MessageBoxViewModel
                                          {
                                              YesButtonText = yesButtonText,
                                              IsYesButtonVisible = true,
                                              IsCancelButtonVisible = isCancelButtonVisible,
                                              CancelButtonText = cancelButtonText,
                                              IsNoButtonVisible = false,
                                              Caption = Resources.ApplyingTemplate,
                                              Message = message
                                          };
            // A null result from Show becomes false, so callers treat it the same as Cancel.
            return CustomMessageBox.Show(messageBoxViewModel, 400).GetValueOrDefault();
        }

        /// <summary>
        /// Отображает сообщение о том, что для даннлго домена не найдно шаблонов
        /// </summary>
        /// <param name="sourceDomainType">
        /// Домен
        /// </param>
        private static void ShowNotFoundError(DomainModel sourceDomainType)
        {
            var message = string.Empty;
            // BuildQueryLoader throws for any single type outside the three node kinds, so only
            // these four values can arrive here.
            switch (sourceDomainType)
            {
                case DomainModel.Coordinator:
                    message = Resources.NoTemplatesCanBeAppliedToCoordinators;
                    break;
                case DomainModel.Endpoint:
                    message = Resources.NoTemplatesCanBeAppliedToEndpoint;
                    break;
                case DomainModel.Workstation:
                    message = Resources.NoTemplatesCanBeAppliedToWorkstations;
                    break;
                case DomainModel.NetworkNode:
                    message = Resources.NoTemplatesCanBeAppliedToNetworkNode;
                    break;
            }

            // The box offers only a close button, so its result is ignored.
            MessageBoxResult(message, Resources.close);
        }
    }
}
