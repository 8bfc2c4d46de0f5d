/*
 * Commands that create templates. CreateTemplateCommand finds by reflection the view model type
 * marked for adding a TemplateContainerDto, shows it in a dialog around a new template with a
 * default name, and sends a create request when OK is pressed. OnEventsOccured then matches server
 * events to that request and either shows the reported warnings and errors, or reloads the created
 * template, closes the dialog and optionally opens its editor. The fields carry the dialog title,
 * the status checkbox and the view model from ExecuteCommand to these later callbacks.
 * CreateTemplateCopyCommand sends field-by-field copies of the selected templates in one create
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Templates;
using Lantevan.WinNcc.EventHandling.Common;
using System.Reflection;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Registers the create command on the template toolbar and context menu with no parameter and
    /// TemplateContainerDto as the generic argument.
    /// </summary>
    [DefaultCommand(typeof(TemplateContainerDto),
                    "CreateNewTemplate",
                    DisplayIndex = 0,
                    AddSeparatorAfterSelf = true,
                    Icon = "imgCreate",
                    ParameterType = CommandParameterType.None,
                    GenericCommandArguments = new[] { typeof(TemplateContainerDto) })]
    [DefaultContextMenuCommand(typeof(TemplateContainerDto),
                       "create2",
                       DisplayIndex = 0,
                       ParameterType = CommandParameterType.None,
                       GenericCommandArguments = new[] { typeof(TemplateContainerDto) })]
    public class CreateTemplateCommand : CommandBase
    {
        #region Fields

        // Kept from ExecuteCommand as the caption of the error box in OnEventsOccured; a blank
        // title falls back to a generic creation error caption.
        private string dialogTitle;
        // Status checkbox shown in the dialog, selected by default; OnTemplateCreate opens the
        // editor only while it stays selected.
        private SelectDetailsViewModel selectDetailsViewModel;
        // Dialog view model whose validation errors decide whether OK is enabled.
        private TemplateViewModel view;

        #endregion

        #region Methods

        // The type search includes inherited attributes and takes the first type carrying an Add
        // operation for TemplateContainerDto. The attribute read next is the first
        // ObjectOperationModelAttribute declared on that type itself, and its title and image name
        // dress the dialog.
        protected override void ExecuteCommand(object parameter)
        {
            var assembly = Assembly.GetAssembly(typeof(ObjectOperationModelAttribute));
            var type = assembly.GetTypes().FirstOrDefault(candidateType => candidateType.GetCustomAttributes(typeof(ObjectOperationModelAttribute), true).OfType<ObjectOperationModelAttribute>()
               .Count(attr => (attr.ObjectType == typeof(TemplateContainerDto) && attr.OperationType == Enums.OperationType.Add)) > 0);
            var attribute = type.GetCustomAttributes(typeof(ObjectOperationModelAttribute), false)
                .OfType<ObjectOperationModelAttribute>()
                .FirstOrDefault();
            // Without the attribute, a warning is logged under the Command category and no dialog
            // is shown.
            if (attribute == null)
            {
                Core.WinNccLogger.WriteWarning(string.Format("Не найден тип модели вида для типа {0}", typeof(SystemUserDto)), "Command");
                return;
            }
            dialogTitle = attribute.DialogTitle;
            var model = ModelsFactory.Create<TemplateContainerDto>();
            model.Name = Service.GetDefaultName(model.DomainType);
            var windowWrapper = CreateDialogWindow();
            // The view model receives a copy context of the model, while the OK handler sends
            // model itself after trimming its name.
            view = Activator.CreateInstance(type,
                                             new object[] { ContextFactory.GetCopyContext(model) }) as TemplateViewModel;
            windowWrapper.ContextView = view;
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), windowWrapper.OkCommand));
            selectDetailsViewModel = new SelectDetailsViewModel
            {
                Text = Resources.configureAfterCreation,
                IsSelectedOption = true
            };
            windowWrapper.StatusView = selectDetailsViewModel;
            windowWrapper.DialogTitle = attribute.DialogTitle;
            windowWrapper.Icon = ResourceHelper.GetResource<ImageSource>(attribute.ImageName);
            // OK is enabled only while the view reports no validation errors; the Return key is
            // bound to the same OK command.
            windowWrapper.OkCommand.CanExecuteDelegate = o => !view.GetValidationErrors().Any();
            windowWrapper.OkCommand.ExecuteDelegate = param =>
            {
                model.Name = model.Name.Trim();
                if (!ClientGlobalParams.IsInterfaceBlocked)
                {
                    requestId = Service.CreateObjects(new List<TemplateContainerDto> { model });
                }
                else
                {
                    ShowMessageBoxAboutBlockedUI();
                }

                // Only a non-empty request id is added to RequestIdentifierCache.
                if (requestId != Guid.Empty)
                {
                    RequestIdentifierCache.RequestIdentifiers.Add(requestId);
                }
            };
            windowWrapper.HelpTopicIdentifier = "Adding_Host_Template.htm";
            DialogService.ShowDialog(windowWrapper);
        }

        // Events without args or for another request are ignored, leaving the dialog as it is.
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (args == null || args.RequestId != requestId)
            {
                return;
            }

            Core.WinNccLogger.WriteTrace("Обработка события в CreateTemplateCommand", "Events");

            var model = ModelsFactory.Create<TemplateContainerDto>();
            // Collects the ids of objects of the template domain type that the events report as
            // Added; each matching entry contributes all of its identifiers.
            var systemUserEventArgs = args.EventsData
                                            .OfType<CompositeObjectEventData>()
                                            .Where(arg => arg.EntityType == model.DomainType &&
                                                   arg.EventType == DomainEventType.Added)
                                            .SelectMany(arg => arg.ObjectIdentifiers)
                                            .ToList();
            // No added template: warning and error texts from the same events are concatenated
            // into one message box. If there are none, the event is dropped without feedback.
            if (systemUserEventArgs.Count == 0)
            {
                var messageEventArgs = args.EventsData
                                            .OfType<InformationData>()
                                            .Where(
                                                item =>
                                                    item.MessageType == MessageType.Warning ||
                                                    item.MessageType == MessageType.Error).ToArray();
                if (messageEventArgs.Any())
                {
                    CustomMessageBox.Show(messageEventArgs.Select(item => item.Message).Aggregate(
                                            (current, message) => current + message + Environment.NewLine),
                                        string.IsNullOrWhiteSpace(dialogTitle)
                                            ? Resources.creationObjectError
                                            : dialogTitle);
                }

                return;
            }

            OnTemplateCreate(model, systemUserEventArgs);
        }

        // Fixed width of 480 with height 0 and SizeToContent.Height, so the height follows the
        // content. Resizing and the maximize and minimize buttons are off, and OK is relabelled as
        // create.
        private DialogPageViewModel CreateDialogWindow()
        {
            var wrapper = new DialogPageViewModel
            {
                Size = new Size(480, 0),
                SizeToContent = SizeToContent.Height,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
            };
            wrapper.OkCommand.Name = Resources.create3;
            return wrapper;
        }

        // Reloads the created template by the reported ids and keeps the first match, so the
        // editor opened below works on server data rather than the dialog's model.
        private void OnTemplateCreate(TemplateContainerDto model, IEnumerable<int> systemUserEventArgs)
        {
            var queryObject = new QueryObject(model.DomainType);
            queryObject.Filters.AddProperty("Id", systemUserEventArgs, FilterOperator.Equals);
            model = Service.GetEntityObjectsByQuery(queryObject)
                .OfType<TemplateContainerDto>()
                .FirstOrDefault();

            executionFailed = false;
            errorDescription = string.Empty;
            // The dialog to close is the CommonDialog that owns no other windows. Setting
            // DialogResult to true closes a WPF window shown modally.
            var wnd = Application.Current.Windows
                .OfType<CommonDialog>()
                .FirstOrDefault(w => w.OwnedWindows.Count == 0);
            if (ExecutionFailed)
            {
                CustomMessageBox.Show(ErrorDescription, Resources.creationObjectError);
                return;
            }

            if (wnd != null)
            {
                wnd.DialogResult = true;
            }

            // Opens the single-value edit command for the reloaded template when the checkbox is
            // still selected.
            if (selectDetailsViewModel != null && selectDetailsViewModel.IsSelectedOption)
            {
                var editCommand = new EditObjectCommand<TemplateContainerDto>
                {
                    ParameterType = CommandParameterType.SingleValue
                };
                editCommand.Execute(model);
            }
        }

        #endregion
    }

    /// <summary>
    /// Context-menu only; the parameter is the collection view, and every selected item is cast to
    /// TemplateContainerDto.
    /// </summary>
    [DefaultContextMenuCommand(typeof(TemplateContainerDto),
                                "createTemplateCopy",
                                DisplayIndex = 1,
                                ParameterType = CommandParameterType.Collection)]
    public class CreateTemplateCopyCommand : CommandBase
    {
        #region Methods

        /// <summary>
        /// Each copy takes only the listed fields, name included, with NeedsCopy set. All copies go
        /// in one CreateObjects call whose request id is not kept, and NeedsCopy is cleared on the
        /// local objects afterwards.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
            var collection = parameter as ICollectionViewModel;
            var selectedTemplates = collection.SelectedItems.Cast<TemplateContainerDto>().ToList();
            var newTemplates = selectedTemplates.Select(templateToCopy => new TemplateContainerDto
            {
                NodeType = templateToCopy.NodeType,
                TemplateContent = templateToCopy.TemplateContent,
                Description = templateToCopy.Description,
                Name = templateToCopy.Name,
                DnsServers = templateToCopy.DnsServers,
                WinsServers = templateToCopy.WinsServers,
                NeedsCopy = true
            }).ToList();
            Service.CreateObjects(newTemplates);
            foreach (var template in newTemplates)
            {
                template.NeedsCopy = false;
            }
        }

        #endregion
    }
}
