/*
 * Implements the "Apply" action for a template, offered both as a collection command and as a
 * context menu entry. It first rejects an invalid template. It then builds one query for the nodes
 * of the template's node type in the own network. That query drives both the emptiness check and
 * the list in a selection dialog. When the user confirms, the ids of the selected nodes go to the
 * service in a single template-applying request. The dialog page is fully configured before the
 * count check, but it is shown only if the count is not zero.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts;
using DomainModel = Lantevan.WinNcc.Contracts.DomainModel;

namespace Lantevan.WinNcc.UICommon.Commands
{
    [DefaultCommand(typeof(TemplateContainerDto), "Apply", "", "",
        DisplayIndex = 3,  GenericCommandArguments = new[] { typeof(TemplateContainerDto) }, ShowOnlyText = true, ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(TemplateContainerDto), "Apply", "", "",
            DisplayIndex = 3, GenericCommandArguments = new[] { typeof(TemplateContainerDto) }, ParameterType = CommandParameterType.CollectionSelectedItem, AddSeparatorAfterSelf = true)]
    public class ApplyTemplateCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            var template = parameter as TemplateContainerDto;

            // An invalid template gets a one-button notice and the command stops before any query
            // or dialog is built.
            if (!template.IsValid)
            {
                MessageBoxResult(Properties.Resources.CanNotApplyInvalidTemplate, Properties.Resources.close);
                return;
            }

            // The same query object feeds the data loader here and the count check further down,
            // so the dialog lists exactly the nodes that were counted.
            var view = new ChooseObjectsViewModel<NetworkObjectDto, Contracts.QueryObjects.QueryObject>(ContextFactory.GetCopyContext(), null);
            view.DomainModelToSelectViewModel = DomainModel.NetworkNode;
            Contracts.QueryObjects.QueryObject queryObject = CreateQueryObjectForTemplateNodeType(template);
            var loader = new QueryObjectDataLoader<NetworkObjectDto, QueryObject>() { Query = queryObject };
            view.AddDataLoader(loader);

            DialogPageViewModel page = new DialogPageViewModel
            {
                ContextView = view,
                StatusView = view.StatusView,
            };
            // Network switching is turned off, so the list stays within the own network that the
            // query filters on. Extended selection with checking behaviour lets several nodes be
            // picked at once.
            view.IsNetworkSelectionEnabled = false;
            view.SelectionMode = DataGridSelectionMode.Extended;
            view.UseCheckingBehavior = true;
            view.OperationDescription = Properties.Resources.ChooseObjectsToApplyTemplateTo;
            view.SetColumnsDelegate = SetColumnsDelegate;
            view.SetViewModelPropertiesDelegate = SettingViewModels;


            page.DialogTitle = Properties.Resources.ApplyingTemplate;
            page.AcceptCommand.IsVisible = false;
            page.CancelCommand.IsVisible = true;
            page.OkCommand.Name = Properties.Resources.ApplyTemplateUnderscore;
            // OK stays disabled until at least one row is selected.
            page.OkCommand.CanExecuteDelegate = (o) => view.SelectedItem != null;
            page.OkCommand.ExecuteDelegate = (o) =>
            {
                // MessageBoxResult returns true only for the Yes button. Cancel, or closing the
                // box, yields false, and the selection dialog then stays open.
                if (!MessageBoxResult(Properties.Resources.TemplateWillBeAppliedToSelectedObjects, Properties.Resources.continueUnderscorePure, true, Properties.Resources.cancel))
                    return;

                // OfType drops any selected item that is not a BaseDto, so only DTO ids are sent.
                TemplateApplyingRequest transparanceRequest = new TemplateApplyingRequest(template.Id, view.SelectedItems.OfType<BaseDto>().Select(m => m.Id), DomainModel.NetworkNode);
                Service.ApplyTemplateToNodes(transparanceRequest);
                // The dialog closes with a true result only after ApplyTemplateToNodes has
                // returned.
                page.SetDialogResut(true);
            };

            // When the query matches nothing, the user sees a notice and the prepared page is
            // never shown.
            if (Service.GetObjectsCountByQuery(queryObject) == 0)
            {
                var description = Properties.Resources.WhereAreNoNodesToApplySelectedTemplate;
                MessageBoxResult(description, Properties.Resources.close);
                return;
            }

            DialogService.ShowDialog(page);
        }

        // Shows a box captioned with the applying-template title that has a Yes button, no No
        // button and an optional Cancel button. The nullable result is mapped to a bool, with null
        // counting as false. With the default arguments it is a one-button notice, and the callers
        // that use it that way ignore the result.
        private static bool MessageBoxResult(
            string message, 
            string yesButtonText, 
            bool isCancelButtonVisible = false, 
            string cancelButtonText = "")
        {
            MessageBoxViewModel messageBoxViewModel = new MessageBoxViewModel
            {
                YesButtonText = yesButtonText,
                IsYesButtonVisible = true, 
                IsCancelButtonVisible = isCancelButtonVisible, 
                CancelButtonText = cancelButtonText,
                IsNoButtonVisible = false,
                Caption = Properties.Resources.ApplyingTemplate,
                Message = message,
            };

            var result = CustomMessageBox.Show(messageBoxViewModel);

            if (result == null)
                return false;

            return result.Value;
        }

        // The default query covers coordinators, workstations and endpoints together, which is
        // what any other NodeType value gets. Each matching branch replaces it, so NodeType
        // Workstation yields a workstation-only query. The Network.Id filter is then set on
        // whichever query was chosen.
        private QueryObject CreateQueryObjectForTemplateNodeType(TemplateContainerDto template)
        {
            var queryObject = new QueryObject(DomainModel.Coordinator | DomainModel.Workstation | DomainModel.Endpoint, false);
            if (template.NodeType == TemplateNodeType.Workstation)
                queryObject = new QueryObject(DomainModel.Workstation, false);
            if (template.NodeType == TemplateNodeType.Coordinator)
                queryObject = new QueryObject(DomainModel.Coordinator, false);
            if (template.NodeType == TemplateNodeType.Endpoint)
                queryObject = new QueryObject(DomainModel.Endpoint, false);
            queryObject.Filters["Network.Id"] = Service.GetOwnNetwork().Id;

            return queryObject;
        }

        // Sets column visibility for the dialog grid. It shows three columns and hides seven, and
        // any column with another name keeps its current visibility.
        private void SetColumnsDelegate(ColumnModelCollection columns)
        {
            foreach (var column in columns)
            {
                if (column.Name == "InnerNetworkId")
                    column.IsVisible = true;
                else if (column.Name == "ObjectDescription")
                    column.IsVisible = true;
                else if (column.Name == "NodeType")
                    column.IsVisible = true;
                else if (column.Name == "ReadableSummaryKeyInfoState")
                    column.IsVisible = false;
                else if (column.Name == "ReadableLastStateChange")
                    column.IsVisible = false;
                else if (column.Name == "NetworkName")
                    column.IsVisible = false;
                else if (column.Name == "SoftwareUpdateType")
                    column.IsVisible = false;
                else if (column.Name == "SoftwareUpdateVersion")
                    column.IsVisible = false;
                else if (column.Name == "SoftwareUpdateStatus")
                    column.IsVisible = false;
                else if (column.Name == "SoftwareUpdateStatusDate")
                    column.IsVisible = false;
            }
        }

        // Each row view model is cast to NetworkNodeInListViewModelBase, so a row of any other
        // type throws InvalidCastException. The per-row delegate applies the first six rules of
        // SetColumnsDelegate but leaves the software update columns untouched.
        private void SettingViewModels(DtoObjectViewModel vm)
        {
            var networkNodeInListViewModelBase = (NetworkNodeInListViewModelBase)vm;
            networkNodeInListViewModelBase.SetColumnDelegate = (columns) =>
            {
                foreach (var column in columns)
                {
                    if (column.Name == "InnerNetworkId")
                        column.IsVisible = true;
                    else if (column.Name == "ObjectDescription")
                        column.IsVisible = true;
                    else if (column.Name == "NodeType")
                        column.IsVisible = true;
                    else if (column.Name == "ReadableSummaryKeyInfoState")
                        column.IsVisible = false;
                    else if (column.Name == "ReadableLastStateChange")
                        column.IsVisible = false;
                    else if (column.Name == "NetworkName")
                        column.IsVisible = false;
                }
            };
        }
    }
}
