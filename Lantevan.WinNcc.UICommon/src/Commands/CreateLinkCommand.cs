/*
 * Opens a chooser dialog listing objects of type TLinkType that can be linked to a selected
 * TSource, then asks the service to link the chosen ones. ExecuteCommand builds a QueryLinkObject,
 * may stop on a warning, creates the chooser view and its dialog page, and wires the page's OK
 * command to CreateLinkOperation. CreateLinkOperation starts the operation and calls CreateLinks,
 * which turns the selection into NetworkObjectDto items and passes them to CreateLinksCore.
 * Subclasses change the steps by overriding the protected virtual factory, query, column and
 * service-call methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;


namespace Lantevan.WinNcc.UICommon.Commands
{
    [DefaultCommand(typeof(UserDto), "linkUserWithDivisions", "divisionsWhichAreNotLinkedWithUser", "", AutomationId = "LinkUserWithDivisionsToolBarButton", Icon="imgCreateLinkToDivision", GenericCommandArguments = new Type[] { typeof(UserDto), typeof(DivisionDto) }, DisplayIndex = 4, ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class CreateLinkCommand<TSource, TLinkType> : LinkCommandBase where TSource : NetworkObjectDto where TLinkType : NetworkObjectDto
    {
        public CreateLinkCommand()
        {
            ParameterType = CommandParameterType.None;
            WarningDescription = Resources.linksWithSelectedObjectAreAlreadyMaked;
            OverrideViewReadOnly = true;
            SetColumns = (collection) =>
                {
                    // The template is cleared only when both columns are present, so a view
                    // lacking NodeType keeps its ObjectName template.
                    if (collection.Contains("ObjectName") && collection.Contains("NodeType"))
                    {
                        collection["ObjectName"].TemplateName = null;
                    }
                };
        }

        // Set to true by the constructor, so by default ExecuteCommand copies the command's
        // ReadOnly onto the chooser view after CreateNetworkNodesView returns, overwriting any
        // value that method set.
        public bool OverrideViewReadOnly { get; protected set; }

        protected override bool CanExecuteCommand(object parameter)
        {
            // A derived instance of TSource also passes, and a null parameter yields false.
            return parameter is TSource;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as TSource;
            if (model == null)
            {
                return;
            }

            // Blank instances of the two generic types give the domain types of the query, so a
            // coordinator passed as NetworkNodeDto is queried as a network node.
            var tmpModel = Activator.CreateInstance<TSource>();
            var target = Activator.CreateInstance<TLinkType>();
            // The query takes its domain types from the blank instances but its source Id from the
            // real model.
            var query = CreateQueryLinkObject(tmpModel, target, model);
            // A true result from the warning check ends the command before any view or dialog is
            // built.
            if (ShowWarningMessage(query, target.DomainType))
            {
                return;
            }

            var view = CreateNetworkNodesView(model, query);
            if (OverrideViewReadOnly)
            {
                view.ReadOnly = ReadOnly;
            }

            var page = CreateNetworkNodesPage(view);
            IDialog dialog = DialogService.CreateDialog(page);
            // The delegate captures page, dialog, view and model, so linking runs only when OK is
            // executed on this page.
            page.OkCommand.ExecuteDelegate = o => CreateLinkOperation(page, dialog, view, model);
            dialog.ShowDialog(page);
        }

        protected virtual void CreateLinkOperation(DialogPageViewModel page, IDialog dialog, ChooseObjectsViewModel<TLinkType, QueryLinkObject> view, TSource model)
        {
            // This guard, with the OperationStarted test in the OK command's CanExecuteDelegate,
            // keeps a second OK press from starting another link request while one is running.
            if (OperationStarted)
                return;
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                page.Cursor = System.Windows.Input.Cursors.Wait;
                // The dialog becomes the owner before StartOperation, and the Guid of the service
                // request is kept in requestId.
                Owner = dialog;
                StartOperation(null);
                requestId = CreateLinks(view, model);
            }
            else
            {
                // When the interface is blocked, no request is sent and the dialog stays open.
                ShowMessageBoxAboutBlockedUI();
            }
        }

        protected virtual Guid CreateLinksCore(TSource model, IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            // A view that does not implement IOptionalParametersView arrives as null from
            // CreateLinks and uses the overload without extra parameters.
            if (optionalParametersView == null)
            {
                return Service.LinkObjects(model, res);
            }
            else
            {
                return Service.LinkObjects(model, res, optionalParametersView.GetOptionalParameters());
            }
        }

        protected virtual DialogPageViewModel CreateNetworkNodesPage(ChooseObjectsViewModel<TLinkType, QueryLinkObject> view)
        {
            var page = new DialogPageViewModel
            {
                ContextView = view,
                OkCommand = { Name = Resources.add2 },
                StatusView = view.StatusView,
                DialogTitle = Resources.ChooseNetworkObjects
            };

            // OK is enabled only with at least one selected row and no operation in progress.
            page.OkCommand.CanExecuteDelegate = param => view.SelectedItemsCount > 0 && !OperationStarted;
            // Enter and a left double-click are bound to the same OK command as the button.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Enter), page.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));
            return page;
        }

        protected virtual ChooseObjectsViewModel<TLinkType, QueryLinkObject> CreateNetworkNodesView(TSource model, QueryLinkObject query)
        {
            var view = ViewModelFactoryMethod(model);
            // DialogTitle is used as a format with the model name as {0}: "Link {0}" with name
            // "Ops" gives "Link Ops"; a null DialogTitle shows just the name.
            view.Name = DialogTitle != null ? string.Format(DialogTitle, model.Name) : model.Name;
            view.QueryOfDefaultDataLoader = query;
            view.RefreshNetworksFilter();
            if (SetColumns != null)
            {
                // The delegate ignores its argument and always passes the view's own Columns to
                // SetColumns.
                view.SetColumnsDelegate = collection => SetColumns(view.Columns);
            }
            return view;
        }

        /// <summary>
        ///     Создает объект QueryLinkObject, сформированный на основе данных tmpModel, target и model.
        /// </summary>
        /// <returns>Созданный объект QueryLinkObject.</returns>
        protected virtual QueryLinkObject CreateQueryLinkObject(TSource tmpModel, TLinkType target, TSource model)
        {
            // Target domain type goes first and source second, and GetLinkAssociationType decides
            // the cross type from the same pair.
            var query = new QueryLinkObject(
                target.DomainType,
                tmpModel.DomainType,
                GetLinkAssociationType(tmpModel.DomainType, target.DomainType))
            {
                IsLinked = false,
                SourceId = model.Id,
                IsDeepLoad = false
            };

            return query;
        }

        protected virtual IEnumerable GetSelectedItems(ChooseObjectsViewModel<TLinkType, QueryLinkObject> view)
        {
            return view.SelectedItems;
        }

        protected virtual void SetColumnsFunc(ColumnModelCollection columns)
        {
            foreach (var column in columns)
            {
                // InnerNetworkId starts hidden but the user may show it again; the next two
                // columns are hidden and locked.
                if (column.Name == "InnerNetworkId")
                {
                    column.CanChangeVisibility = true;
                    column.IsVisible = false;
                }
                else if (column.Name == "ReadableSummaryKeyInfoState")
                {
                    column.CanChangeVisibility = false;
                    column.IsVisible = false;
                }
                else if (column.Name == "ReadableLastStateChange")
                {
                    column.CanChangeVisibility = false;
                    column.IsVisible = false;
                }
                else if (new List<string>
                {
                    "SoftwareUpdateType", "SoftwareUpdateVersion", "SoftwareUpdateStatus", "SoftwareUpdateStatusDate"
                }.Contains(column.Name))
                {
                    column.SetInvisibleState();
                }
            }
        }

        protected virtual ChooseObjectsViewModel<TLinkType, QueryLinkObject> ViewModelFactoryMethod(TSource model)
        {
            return new ChooseObjectsViewModel<TLinkType, QueryLinkObject>(model);
        }

        private Guid CreateLinks(ChooseObjectsViewModel<TLinkType, QueryLinkObject> view, TSource model)
        {
            var res = ExtractNetworkObjectsForLinkOperations(GetSelectedItems(view), model);
            // The cast yields null when the view type has no optional parameters.
            var optionalParametersView = view as IOptionalParametersView;
            return CreateLinksCore(model, optionalParametersView, res);
        }

    }
}
