/*
 * Opens a properties dialog for one selected object and watches that object for changes made from
 * other sessions while the dialog is shown. ExecuteCommand checks that the parameter is a T and
 * resolves a view model type for it. It creates that view model over a copy context of the object
 * and wraps it in a dialog page whose title and icon come from the view model's
 * ObjectOperationModelAttribute or from fallbacks. The page is sized through the overridable
 * SetPageSize and then shown. The nested ContextValueUpdatedHandler subscribes to the copy context
 * when it is constructed and unsubscribes on Dispose, so the using block limits the subscription
 * to the ShowDialog call.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.EndpointViewModels;
using Unity;

namespace Lantevan.WinNcc.UICommon.Commands
{
    // Each DTO type gets a pair of attributes: a toolbar entry and a context-menu entry. Every
    // context-menu entry sets EnabledInReadOnlyMode; among the toolbar entries only the NetworkDto
    // one does. The CoordinatorDto pair gives NetworkNodeDto in GenericCommandArguments, while
    // every other pair repeats its own DTO type.
    [DefaultCommand(typeof(CoordinatorDto), "CoordinatorProperties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties),
         AutomationId = "CoordinatorPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 2,
        GenericCommandArguments = new[] {typeof (NetworkNodeDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(CoordinatorDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties),
        AutomationId = "CoordinatorPropertiesContextMenuItem", Icon = "imgDetails", DisplayIndex = 2,
        GenericCommandArguments = new[] {typeof (NetworkNodeDto)}, AddSeparatorAfterSelf = true,
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(WorkstationDto), "ClientProperties", nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "ClientPropertiesToolBarButton",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (WorkstationDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(WorkstationDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "ClientPropertiesContextMenuItem",
        AddSeparatorAfterSelf = true, Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (WorkstationDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(UserDto), "UserProperties", nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "UserPropertiesToolBarButton",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (UserDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(UserDto), "Properties", nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "UserPropertiesContextMenuItem",
        Icon = "imgDetails", AddSeparatorAfterSelf = true, DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (UserDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem,
        EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(NetworkDto), "TrustedNetworkProperties2",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "TrustedNetworkPropertiesToolBarButton",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] { typeof(NetworkDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem,
        AddSeparatorAfterSelf = true, EnabledInReadOnlyMode = true)]
    [DefaultContextMenuCommand(typeof(NetworkDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "TrustedNetworkPropertiesContextMenuItem",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] { typeof(NetworkDto) }, AddSeparatorAfterSelf = true,
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(DnsSegmentDto), "DnsSegmentProperties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties),
        AutomationId = "DnsSegmentPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (DnsSegmentDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(DnsSegmentDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "DnsSegmentPropertiesContextMenuItem",
        Icon = "imgDetails", AddSeparatorAfterSelf = true, DisplayIndex = 0,
        GenericCommandArguments = new[] {typeof (DnsSegmentDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(NetworkGroupDto), "NetworkGroupProperties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties),
        AutomationId = "NetworkGroupPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (NetworkGroupDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(NetworkGroupDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "NetworkGroupPropertiesContextMenuItem",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (NetworkGroupDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(AppliedTaskDto), "Properties", nameof(Properties.Resources.AppliedTaskProperties),
        nameof(Properties.Resources.AppliedTaskProperties),
        AutomationId = "AppliedTaskPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (AppliedTaskDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, AddSeparatorAfterSelf = true)]
    [DefaultContextMenuCommand(typeof(AppliedTaskDto), "Properties", nameof(Properties.Resources.AppliedTaskProperties),
        nameof(Properties.Resources.AppliedTaskProperties), AutomationId = "AppliedTaskPropertiesContextMenuItem",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (AppliedTaskDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(TemplateContainerDto), "NodeTemplateProperties",
        nameof(Properties.Resources.NodeTemplateProperties),
        nameof(Properties.Resources.NodeTemplateProperties),
        AutomationId = "TemplateContainerPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 0,
        GenericCommandArguments = new[] {typeof (TemplateContainerDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(TemplateContainerDto), "Properties",
        nameof(Properties.Resources.NodeTemplateProperties),
        nameof(Properties.Resources.NodeTemplateProperties),
        AutomationId = "TemplateContainerPropertiesContextMenuItem", Icon = "imgDetails", AddSeparatorAfterSelf = true,
        DisplayIndex = 0, GenericCommandArguments = new[] {typeof (TemplateContainerDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem,
        EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(DivisionDto), "DivisionProperties", nameof(Properties.Resources.DivisionProperties), "",
        AutomationId = "DivisionPropertiesToolBarButton", Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (DivisionDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(DivisionDto), "Properties", nameof(Properties.Resources.DivisionProperties),
        nameof(Properties.Resources.DivisionProperties),
        AutomationId = "DivisionPropertiesContextMenuItem", Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof(DivisionDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    public class EditObjectCommand<T> : CommandBase
        where T : BaseDto
    {
        #region Constructors

        /// <summary>
        ///     Конструктор
        /// </summary>
        public EditObjectCommand()
        {
            // Same value that every attribute above passes, so instances created without an
            // attribute behave the same way.
            ParameterType = CommandParameterType.CollectionSelectedItem;
        }

        #endregion Constructors

        #region Protected methods

        /// <summary>Определяет, значение параметра можно ли выполнить команду с данным значением параметра.</summary>
        /// <param name="parameter">
        ///     Данные, используемые командой.  Если команде не требуется передавать данные, этот объект может
        ///     быть равен null.
        /// </param>
        protected override bool CanExecuteCommand(object parameter)
        {
            // Accepts T and any subclass of T. A null parameter gives false, because the is
            // operator is false for null.
            return parameter is T;
        }

        /// <summary>Открывает диалог свойств объекта.</summary>
        /// <param name="parameter">Объект, свойства которого редактируются.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Repeated here because ExecuteCommand can be reached without CanExecuteCommand having
            // been checked first.
            var dto = parameter as T;
            if (dto == null)
            {
                return;
            }

            // Returns null when there is no special case and no view model is registered for T for
            // editing. In that case no dialog is shown.
            Type modelType = GetModelType(parameter);
            if (modelType == null)
            {
                // The warning names typeof(T), not the runtime type of the parameter, so a
                // CoordinatorDto passed as NetworkNodeDto is logged as NetworkNodeDto.
                WinNccLogger.WriteWarning(string.Format("Не найден тип модели вида для типа {0}", typeof(T)), "Command");
                return;
            }

            // Passing true also finds the attribute when it is declared on a base class of the
            // view model. The result is null when the view model has no such attribute, and both
            // uses below handle that case.
            var attr = modelType.GetCustomAttributes(typeof(ObjectOperationModelAttribute), true)
                .OfType<ObjectOperationModelAttribute>()
                .FirstOrDefault();
            // The view model edits a copy of the object's context, so the cached object stays
            // unchanged until ModifyObjectCommand saves the changes.
            var dataModel = (DtoObjectViewModel)Activator.CreateInstance(modelType, ContextFactory.GetCopyContext(dto));
            // Template key that the dialog uses to pick how the view model is rendered.
            dataModel.ViewModelTemplate = "ObjectDetailsTemplate";

            // Only named objects add their name to the title. Other objects get the bare title.
            var named = dto as NamedDto;
            // The title is the attribute's DialogTitle if it is set, otherwise the command's own
            // DialogTitle, with the name appended directly and no separator. For example,
            // "Properties: " plus "Node1" gives "Properties: Node1". The icon comes from the
            // attribute's ImageName only when it is non-empty; otherwise it is looked up by the
            // object's DomainType.
            var page = new EditObjectDialogPageViewModel
            {
                ContextView = dataModel,
                ShowMaximizeButton = true,
                ShowMinimizeButton = false,
                DialogTitle = (attr != null && attr.DialogTitle != null ? attr.DialogTitle : DialogTitle) + (named != null ? named.Name : string.Empty),
                Icon = attr != null && !string.IsNullOrEmpty(attr.ImageName)
                    ? ResourceHelper.GetResource<ImageSource>(attr.ImageName)
                    : ResourceHelper.GetImageByObjectType(dto.DomainType)
            };
            // Called after the page is filled and before it is shown, so an override can change
            // size and limits without touching the rest of this method.
            SetPageSize(page);
            // Shows the accept button, which the edit dialog needs for saving.
            page.AcceptCommand.IsVisible = true;

            // Disposing unsubscribes from the copy context, so the handler stops reacting once
            // ShowDialog returns or throws.
            using (new ContextValueUpdatedHandler(page, Service))
            {
                DialogService.ShowDialog(page);
            }
        }

        /// <summary>Задает размер страницы диалога.</summary>
        protected virtual void SetPageSize(EditObjectDialogPageViewModel page)
        {
            // Default size of 850 by 600 with resizing allowed. Subclasses such as
            // EditSystemUserCommand replace this method entirely.
            page.Size = new Size(850, 600);
            page.CanResize = true;
        }

        #endregion Protected methods

        #region Static methods

        // The two special cases test the runtime type of the parameter, while the reflection scan
        // matches on typeof(T). With T = NetworkNodeDto, a CoordinatorDto therefore maps to
        // CoordinatorDetailsViewModel, and an EndpointDto maps to EndpointDetailsViewModel, before
        // any scan. The scan runs again on every call; nothing is cached.
        private static Type GetModelType(object parameter)
        {
            if (parameter is CoordinatorDto)
            {
                return typeof (CoordinatorDetailsViewModel);
            }
            if (parameter is EndpointDto)
            {
                return typeof (EndpointDetailsViewModel);
            }
            // Only the assembly that declares ObjectOperationModelAttribute is searched. A view
            // model defined in another assembly is never found here.
            Assembly assembly = Assembly.GetAssembly(typeof (ObjectOperationModelAttribute));
            // The match needs ObjectType to equal typeof(T) exactly, so an attribute registered
            // for a base or derived DTO type does not match. If several types match, the first one
            // in GetTypes order wins.
            Type type =
                assembly.GetTypes()
                    .FirstOrDefault(
                        t =>
                            t.GetCustomAttributes(typeof (ObjectOperationModelAttribute), true)
                                .OfType<ObjectOperationModelAttribute>()
                                .Any(
                                    attr =>
                                        attr.ObjectType == typeof (T) &&
                                        attr.OperationType == OperationType.Edit));
            return type;
        }

        #endregion Static methods

        // Shows a single warning when the edited object is changed by another session while its
        // dialog is open.
        private class ContextValueUpdatedHandler : IDisposable
        {
            private readonly IClientService clientService;
            private readonly EditObjectDialogPageViewModel page;
            /// <summary>
            /// Starts signaled. It works as a gate that is open while no warning is on screen, so
            /// updates that arrive while a warning is open are dropped instead of stacking further
            /// message boxes.
            /// </summary>
            private readonly System.Threading.ManualResetEvent resetEvent = new System.Threading.ManualResetEvent(true);

            public ContextValueUpdatedHandler(EditObjectDialogPageViewModel page, IClientService clientService)
            {
                this.page = page;
                this.clientService = clientService;
                ((DtoObjectViewModel) page.ContextView).Context.OnValueUpdated += OnContextValueUpdated;
            }

            /// <summary>
            /// Runs when the using block in ExecuteCommand ends, after the dialog has been shown.
            /// </summary>
            public void Dispose()
            {
                resetEvent?.Dispose();
                ((DtoObjectViewModel) page.ContextView).Context.OnValueUpdated -= OnContextValueUpdated;
            }

            /// <summary>
            /// Reacts only to updates that carry a non-empty session id different from this
            /// client's own, so the client's own saves raise no warning. WaitOne(0) tests the gate
            /// without blocking.
            /// </summary>
            private void OnContextValueUpdated(object sender, ModelContextUpdatedEventArgs args)
            {
                if (args.SessionId.HasValue && args.SessionId != Guid.Empty && (args.SessionId != clientService.SessionId) && resetEvent.WaitOne(0))
                {
                    // Closes the gate before the message box opens, so any further updates from
                    // other sessions are ignored until it is closed.
                    resetEvent.Reset();
                    var msg = new MessageBoxViewModel
                    {
                        Caption = page.DialogTitle,
                        Message = Properties.Resources.ObjectPropertiesHaveBeenChangedByAnotherUser,
                        YesButtonText = Properties.Resources.RefreshProperties,
                        IsNoButtonVisible = false,
                        Parent = page
                    };
                    // The message box is parented to the dialog page and offers only the refresh
                    // button, because the No button is hidden.
                    CustomMessageBox.Show(msg, 400);
                    // Reopens the gate so that a later change from another session can warn again.
                    resetEvent.Set();
                }
            }
        }
    }
}
