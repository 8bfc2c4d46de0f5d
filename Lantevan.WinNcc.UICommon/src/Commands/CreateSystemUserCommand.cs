/*
 * Opens a dialog for creating a user account, sends the name, password and description to the
 * service, then reacts to the server's answer. The dialog's view model type is found by
 * reflection: it is the type in the attribute's assembly marked with ObjectOperationModelAttribute
 * for SystemUserDto and OperationType.Add. The OK command is gated by canExecuteOkCommand and by
 * the view's validation errors. Sending a request clears that flag, and a message with the same
 * requestId sets it back. An Added event for the new user loads it, closes the first CommonDialog
 * that owns no windows, and can open the edit command for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Создание учетной записи пользователя.
    /// </summary>
    [DefaultCommand(typeof(SystemUserDto), "CreateNewAccount", "", "", AutomationId = "CreateNewAccountToolBarButton", Icon = "imgCreate", GenericCommandArguments = new[] { typeof(SystemUserDto) }, DisplayIndex = 0, ParameterType = CommandParameterType.None)]
    [DefaultContextMenuCommand(typeof(SystemUserDto), "create2", "", "", AutomationId = "CreateNewAccountContextMenuItem", GenericCommandArguments = new[] { typeof(SystemUserDto) }, DisplayIndex = 0, ParameterType = CommandParameterType.None)]
    public class CreateSystemUserCommand : CommandBase
    {
        /// <summary>
        /// Представление учетной записи пользователя.
        /// </summary>
        private SystemUserViewModel view;

        /// <summary>
        /// Определяет возможность выполнения команды нажатия кнопки OK.
        /// </summary>
        private bool canExecuteOkCommand;

        /// <summary>
        /// Выбранные опции для продолжения работы после создания записи.
        /// </summary>
        private SelectDetailsViewModel selectDetailsViewModel;

        /// <summary>
        /// Метод, выполняющий логику команды.
        /// </summary>
        /// <param name="parameter">Параметр команды, как правило, список объектов, к которым будет применяться команда.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The flag is reset on each run, so a false value left by an earlier request does not
            // disable the new dialog's OK button.
            canExecuteOkCommand = true;

            Assembly assembly = Assembly.GetAssembly(typeof(Lantevan.WinNcc.UICommon.Attributes.ObjectOperationModelAttribute));
            // Scans every type of the assembly that defines ObjectOperationModelAttribute,
            // including inherited attributes, and takes the first type carrying one for
            // SystemUserDto with OperationType.Add; the result is null if there is none.
            Type modelViewType = assembly.GetTypes().FirstOrDefault(type => type.GetCustomAttributes(typeof(Lantevan.WinNcc.UICommon.Attributes.ObjectOperationModelAttribute), true).OfType<Lantevan.WinNcc.UICommon.Attributes.ObjectOperationModelAttribute>().Count(attr => attr.ObjectType == typeof(SystemUserDto) && attr.OperationType == OperationType.Add) > 0);

            // The attribute's DialogTitle and ImageName are used below for the dialog's title and
            // icon.
            var operationModelAttribute = modelViewType
                                        .GetCustomAttributes(typeof(Lantevan.WinNcc.UICommon.Attributes.ObjectOperationModelAttribute), false)
                                        .OfType<Lantevan.WinNcc.UICommon.Attributes.ObjectOperationModelAttribute>().FirstOrDefault();

            if (operationModelAttribute == null)
            {
                WinNccLogger.WriteWarning(string.Format("Не найден тип модели вида для типа {0}", typeof(SystemUserDto)), "Command");
                return;
            }

            var systemUserDto = ModelsFactory.Create<SystemUserDto>();
            var dialog = this.CreateDialogWindow();
            // The view model is built with a copy context of the new DTO. Activator needs a
            // constructor on the found type that accepts that context, and the as-cast yields null
            // if the type is not a SystemUserViewModel.
            this.view = Activator.CreateInstance(modelViewType, ContextFactory.GetCopyContext(systemUserDto)) as SystemUserViewModel;
            dialog.ContextView = this.view;

            // Binds the Return key to the dialog's OK command.
            this.view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialog.OkCommand, null, string.Empty));
            dialog.DialogTitle = operationModelAttribute.DialogTitle;
            dialog.Icon = ResourceHelper.GetResource<ImageSource>(operationModelAttribute.ImageName);


            // The OK command stays disabled while a request is pending or while the view reports
            // any validation error.
            dialog.OkCommand.CanExecuteDelegate = o =>
            {
                bool hasError = this.view.GetValidationErrors().Any();
                return this.canExecuteOkCommand && !hasError;
            };

            // Both SecureStrings are turned into byte arrays and compared byte by byte. The
            // finally block wipes both arrays on every path: mismatch, blocked interface or a sent
            // request.
            dialog.OkCommand.ExecuteDelegate = param =>
            {
                var firstPassword = HashProvider.GetBytesFromSecureString(this.view.FirstPassword);
                var secondPassword = HashProvider.GetBytesFromSecureString(this.view.SecondPassword);
                try
                {
                    if (!firstPassword.SequenceEqual(secondPassword))
                    {
                        MessageBox.Show(Resources.enteredPasswordsAreNotIdentical, Resources.changingPassword);
                        return;
                    }

                    // When the interface is blocked, no request is sent and the flag stays true,
                    // so OK remains usable.
                    if (!ClientGlobalParams.IsInterfaceBlocked)
                    {
                        // The flag is cleared before the request so OK cannot send a second one;
                        // OnMessageReceived sets it back for this requestId.
                        this.canExecuteOkCommand = false;
                        // The name is trimmed before sending, and the returned requestId ties
                        // later events and messages to this run. Both password fields are cleared
                        // right after the request.
                        this.requestId = this.Service.CreateSystemUser(this.view.SystemUserName.Trim(), firstPassword, this.view.SystemUserDescription);
                        this.view.FirstPassword.Clear();
                        this.view.SecondPassword.Clear();
                    }
                    else
                    {
                        this.ShowMessageBoxAboutBlockedUI();
                    }
                }
                finally
                {
                    HashProvider.CleanByteArray(firstPassword);
                    HashProvider.CleanByteArray(secondPassword);
                }
            };
            dialog.HelpTopicIdentifier = "Creating_User_Account.htm";
            DialogService.ShowDialog(dialog);
        }

        /// <summary>
        /// Обработка событий, возвращенных сервером.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="args">Аргументы события.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Null args and events for other requests are ignored.
            if ((args == null) || (args.RequestId != this.requestId))
            {
                return;
            }

            WinNccLogger.WriteTrace("Обработка события в CreateSystemUserCommand", "Events");
            // Here the model only supplies DomainType for the filter below; OnSystemUserCreate
            // replaces it with the loaded object.
            SystemUserDto model = ModelsFactory.Create<SystemUserDto>();
            // Collects the Ids of every object in Added events for the user domain type; an empty
            // list means this event did not report the creation.
            var systemUserEventArgs = args.EventsData.OfType<CompositeObjectEventData>().Where(arg =>
                arg.EntityType == model.DomainType &&
                arg.EventType == DomainEventType.Added).SelectMany(arg => arg.ObjectIdentifiers).ToList();
            if (systemUserEventArgs.Count == 0)
            {
                return;
            }

            this.OnSystemUserCreate(model, systemUserEventArgs);
        }

        /// <summary>
        /// Обработка реквестов, получаемых из различных частей приложения.
        /// </summary>
        /// <param name="sender">Отправитель реквеста.</param>
        /// <param name="args">Аргументы реквеста.</param>
        protected override void OnMessageReceived(object sender, MessageRecievedEventArgs args)
        {
            // Any message for the current request re-enables the OK command.
            if (args.RequestId == requestId)
            {
                if (!canExecuteOkCommand)
                {
                    canExecuteOkCommand = true;
                }
            }
        }

        /// <summary>
        /// Создает контейнер, дополняет его представлениями и командами.
        /// </summary>
        /// <returns>Оболочка создаваемого представления.</returns>
        private DialogPageViewModel CreateDialogWindow()
        {
            // The width is fixed at 480; a height of 0 with SizeToContent.Height lets the content
            // decide the height.
            DialogPageViewModel result = new DialogPageViewModel
            {
                Size = new Size(480, 0),
                SizeToContent = SizeToContent.Height,
                CanResize = false,
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
            };
            result.OkCommand.Name = Resources.create3;
            return result;
        }

        /// <summary>
        /// Обработка события создания учетной записи пользователя.
        /// </summary>
        /// <param name="model">Заполненный объект учетной записи пользователя.</param>
        /// <param name="systemUserEventArgs">Аргументы события создания учетной записи пользователя.</param>
        private void OnSystemUserCreate(SystemUserDto model, IEnumerable<int> systemUserEventArgs)
        {
            // Loads the created user with an In filter on the Ids from the event and takes the
            // first match; model is null if nothing is found.
            QueryObject query = new QueryObject(model.DomainType, false, false);
            query.Filters.AddProperty("Id", systemUserEventArgs, FilterOperator.In);
            model = Service.GetEntityObjectsByQuery(query).OfType<SystemUserDto>().FirstOrDefault();

            this.executionFailed = false;
            this.errorDescription = string.Empty;
            // The dialog to close is the first open CommonDialog that owns no other windows.
            CommonDialog createWindow = System.Windows.Application.Current.Windows.OfType<CommonDialog>().FirstOrDefault(w => w.OwnedWindows.Count == 0);

            if (this.ExecutionFailed == true)
            {
                CustomMessageBox.Show(this.ErrorDescription, Resources.creationObjectError);
            }
            else
            {
                if (createWindow != null)
                {
                    createWindow.DialogResult = true;
                }

                // The edit command runs only when a details selection exists and its option is
                // selected; the loaded model is passed to it as a single value.
                if ((this.selectDetailsViewModel != null) && this.selectDetailsViewModel.IsSelectedOption)
                {
                    EditSystemUserCommand editSystemUser = new EditSystemUserCommand { ParameterType = CommandParameterType.SingleValue };
                    editSystemUser.Execute(model);
                }
            }
        }
    }
}
