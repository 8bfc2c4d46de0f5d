/*
 * Opens a properties dialog for an AppliedTaskRegistrationDto. ExecuteCommand filters the
 * parameter, and ExecuteCore loads the applied task, decides whether the node belongs to another
 * network and picks an editor view model. If the task code yields no additional-properties
 * descriptor, or the descriptor does not suit the node's domain type, a generic list view is used.
 * Otherwise the descriptor's ViewModel type is created by reflection, bound either to a fresh
 * server copy of the node or to the registration copy plus the editing-node context. Edits go to a
 * local copy. ExecuteOkCommand saves them, can remove a DNS or WINS entry through the parent
 * details view, and can push the registration to the server at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
using Lantevan.WinNcc.UICommon.ViewModels.AppliedTaskTemplateViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

using Unity;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Задаёт свойства АЗ.
    /// </summary>
    public class SetAppliedTasRegistrationAdditionalPropertiesCommand : CommandBase
    {
        /// <summary>
        /// Resolved once from the container in the constructor and used to wrap the chosen view
        /// model in a dialog.
        /// </summary>
        private readonly IDialogPageFactory dialogFactory;
        /// <summary>
        /// For nodes of another network, only these three roles may be opened. Any other role shows
        /// a message and stops.
        /// </summary>
        private static readonly List<AppliedTaskNumber> rolesWithAdditionalPropertiesForDependenetNodes = new List<AppliedTaskNumber> { AppliedTaskNumber.IPAddrServer, AppliedTaskNumber.ServerDNS, AppliedTaskNumber.ServerWINS };
        public SetAppliedTasRegistrationAdditionalPropertiesCommand()
        {
            ParameterType = CommandParameterType.CollectionSelectedItem;
            this.dialogFactory = ModelsFactory.Container.Resolve<IDialogPageFactory>();
        }

        /// <summary>
        /// Обработчик выполнения команды.
        /// </summary>
        /// <param name="parameter">Параметр команды.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Any parameter that is not an AppliedTaskRegistrationDto, including null, is ignored.
            var appliedTaskRegistration = parameter as AppliedTaskRegistrationDto;
            if (appliedTaskRegistration == null)
            {
                return;
            }

            // ExecuteCore is protected so a subclass can supply a registration found another way.
            ExecuteCore(appliedTaskRegistration);
        }

        /// <summary>
        /// Обработчик выполнения команды.
        /// </summary>
        /// <param name="appliedTaskRegistration">Задача.</param>
        protected void ExecuteCore(AppliedTaskRegistrationDto appliedTaskRegistration)
        {
            // When no applied task with the registration's AppliedTaskId is found, the command
            // does nothing.
            var appliedTask = GetAppliedTask(appliedTaskRegistration);
            if (appliedTask == null)
            {
                return;
            }

            var isDependent = false;
            // Если идёт редактирование узла, не зависящего от КПР, проверка роли и назначение доп.параметров
            if (CommandContext is AppliedTaskListForNetworkNodeViewModel)
            {
                var networkNode = (CommandContext as AppliedTaskListForNetworkNodeViewModel).DtoProxy as NetworkNodeDto;
                if (networkNode != null)
                {
                    // A node is dependent when its network differs from the own network. For
                    // example, a NetworkId of 5 with an own network id of 2 makes it dependent,
                    // and the dialog is later shown read-only.
                    isDependent = networkNode.NetworkId != Service.GetOwnNetwork().Id;
                    if (isDependent && !rolesWithAdditionalPropertiesForDependenetNodes.Contains(appliedTask.Code))
                    {
                        CustomMessageBox.Show(Resources.ForSelectedRolesNoAdditionalParameters, Resources.NetworkNodes2);
                        return;
                    }
                }
            }
            
            AppliedTaskRegistrationAdditionalProperties additionalAttribute = appliedTask.Code.GetAppliedTaskRegistrationAdditionalProperties();

            // Защита от изменения из одного объекта состояния в другой. Используем копию объекта.
            BaseDto appliedTaskRegistrationCopy = Service.GetLocalCopy(appliedTaskRegistration);
            // A shallow load of the node, used only for its DomainType. If no node is found, the
            // suitability check is skipped and a non-null descriptor still gets its own editor.
            var queryObject = new QueryObject(DomainModel.NetworkNode);
            queryObject.Filters["Id"] = appliedTaskRegistration.NetworkNodeId;
            queryObject.IsDeepLoad = false;
            NetworkNodeDto networkNodeDto = Service.GetEntityObjectsByQuery(queryObject).OfType<NetworkNodeDto>().FirstOrDefault();

            DtoObjectViewModel viewModel;
            // Если в реестре роли не заданы параметры, просто показываем название роли и пустое содержимое.
            if (additionalAttribute == null
                || networkNodeDto != null && !additionalAttribute.IsSuitableFor(networkNodeDto.DomainType))
            {
                // The generic view is shown only if the task has at least one permission level.
                // Otherwise there is nothing to edit, and a message is shown instead.
                if (!HasPermissionLevels(appliedTask))
                {
                    CustomMessageBox.Show(Resources.ForSelectedRolesNoAdditionalParameters, Resources.NetworkNodes2);
                    return;
                }

                viewModel = new AppliedTaskRegistrationInListViewModel(
                    ContextFactory.GetCopyContext(appliedTaskRegistrationCopy));
            }
            else
            {
                // Null unless the command runs inside AppliedTaskListForNetworkNodeViewModel.
                IModelContext<BaseDto> networkNode = GetEditingNetworkNode();
                if (additionalAttribute.UseNetworkNodeContext)
                {
                    // Editors bound to the node get a freshly queried node rather than the
                    // registration copy.
                    int networkNodeId = appliedTaskRegistration.NetworkNodeId;
                    BaseDto networkNodeFromServer = GetNetworkNodeFromServer(networkNodeId);
                    viewModel = Activator.CreateInstance(additionalAttribute.ViewModel, ContextFactory.GetCopyContext(networkNodeFromServer)) as DtoObjectViewModel;
                }
                else
                {
                    // The descriptor's ViewModel type needs a constructor taking the copy context
                    // and the node context, because Activator picks the constructor by these two
                    // arguments.
                    viewModel =
                    Activator.CreateInstance(additionalAttribute.ViewModel,
                        ContextFactory.GetCopyContext(appliedTaskRegistrationCopy), networkNode) as DtoObjectViewModel;
                }
            }

            /* Внимание, в конструктор класса необходимо передать копию объекта, иначе
            * при открытии окна свойств редактирования ролей в редакторе политик не применяются
            * роли, открывается окно свойств и возникает ошибка чтения с сервера, т.к. автоматически
            * всегда вызывается реальный метод вместо мокового.
            */
            string name = string.Format(Resources.RoleProperties, appliedTask.Name);
            viewModel.Name = name;

            var dialogViewModel = dialogFactory.FromViewModel(viewModel);
            // OK is wired to the local copy, not the original DTO, so edits reach the original
            // only through ExecuteOkCommand's save steps.
            dialogViewModel.OkCommand.ExecuteDelegate = o => ExecuteOkCommand(dialogViewModel, additionalAttribute, appliedTaskRegistrationCopy);

            // A dependent node gets a read-only dialog: the view is disabled, OK is hidden and
            // Cancel is relabelled as close.
            if (isDependent)
            {
                viewModel.IsEnabled = false;
                dialogViewModel.OkCommand.IsVisible = false;
                dialogViewModel.CancelCommand.Name = Resources.close;
            }
            else
            {
                // For editable nodes, OK is enabled only while the view reports no validation
                // errors.
                dialogViewModel.OkCommand.CanExecuteDelegate = o => viewModel != null && !viewModel.GetValidationErrors().Any();
            }

            // This runs after the branch above, so its delegate replaces the one set there. It
            // also stores the validation state in HasError. The status view is built on the same
            // copy as the editor.
            if (additionalAttribute != null && additionalAttribute.ViewModel == typeof(PolicyManagerAppliedTaskRegistrationViewModel))
            {
                var statusViewModel = new DtoObjectViewModel(appliedTaskRegistrationCopy) { ViewModelTemplate = "PolicyManagerAppliedTasRegistrationAdditionalPropertiesStatusViewTemplate" };
                dialogViewModel.StatusView = statusViewModel;
                viewModel.AddChildView(statusViewModel);
                dialogViewModel.OkCommand.CanExecuteDelegate = o => !(viewModel.HasError = viewModel.GetValidationErrors().Any());
            }

            DialogService.ShowDialog(dialogViewModel);
        }

        /// <summary>
        /// True only for a non-null list holding at least one level.
        /// </summary>
        private static bool HasPermissionLevels(AppliedTaskDto appliedTask)
        {
            return appliedTask.PermissionLevels != null && appliedTask.PermissionLevels.Count >= 1;
        }

        private void ExecuteOkCommand(DialogPageViewModel dialogViewModel, AppliedTaskRegistrationAdditionalProperties additionalAttribute, BaseDto modelCopy)
        {
            // UpdateDto runs only for AppliedTaskRegistrationViewModel, and always before
            // PrepareToSave and SaveData, so the DTO is current when it is saved.
            var viewModel = dialogViewModel.ContextView as AppliedTaskRegistrationViewModel;
            if (viewModel != null)
            {
                viewModel.UpdateDto();
            }

            if (dialogViewModel.ContextView != null)
            {
                dialogViewModel.ContextView.PrepareToSave();
                dialogViewModel.ContextView.SaveData();
                var appliedTaskRegistration = modelCopy as AppliedTaskRegistrationDto;

                // Дополнительные действия для свойств с общим типом DNS-сервера и WINS-сервера.
                // В реестре они представлены общей Задачей без привязки к роли.
                if (appliedTaskRegistration.AdditionalProperties.ContainsKey(AppliedTaskRegistrationPropertyName.IpAddress))
                {
                    // The stored IP address is read so it can be passed to the DNS or WINS removal
                    // below.
                    string ip = (StringMetadata)appliedTaskRegistration.AdditionalProperties[AppliedTaskRegistrationPropertyName.IpAddress];
                    // для 90
                    if (GetEditingNetworkNode() != null && appliedTaskRegistration.AppliedTask.Code == AppliedTaskNumber.ServerDNS)
                    {
                        NetworkNodeDetailsViewModel networkNodeDetailsViewModel = CommandContext.Parent as NetworkNodeDetailsViewModel;
                        networkNodeDetailsViewModel.DeleteDnsServer(appliedTaskRegistration.NetworkNodeId, ip);
                    }
                    // для 91
                    if (GetEditingNetworkNode() != null && appliedTaskRegistration.AppliedTask.Code == AppliedTaskNumber.ServerWINS)
                    {
                        NetworkNodeDetailsViewModel networkNodeDetailsViewModel = CommandContext.Parent as NetworkNodeDetailsViewModel;
                        networkNodeDetailsViewModel.DeleteWinsServer(appliedTaskRegistration.NetworkNodeId, ip);
                    }
                }

                // Некоторые действия с реестром необходимо сразу занести на сервер.
                if (additionalAttribute != null && additionalAttribute.UseNetworkNodeContext)
                {
                    Service.ModifyObjects(new List<AppliedTaskRegistrationDto> { appliedTaskRegistration });
                }
            }

            // The dialog closes with a true result, even when there was no ContextView to save.
            dialogViewModel.SetDialogResut(true);
        }

        /// <summary>
        /// Shallow query by id that returns the first AppliedTaskDto, or null if none matches.
        /// </summary>
        private AppliedTaskDto GetAppliedTask(AppliedTaskRegistrationDto model)
        {
            var queryObject = new QueryObject(DomainModel.AppliedTask);
            queryObject.Filters["Id"] = model.AppliedTaskId;
            queryObject.IsDeepLoad = false;
            return Service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskDto>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the context only inside the node's task list. Elsewhere it returns null, which
        /// disables the DNS and WINS steps in ExecuteOkCommand.
        /// </summary>
        private IModelContext<BaseDto> GetEditingNetworkNode()
        {
            if (CommandContext is AppliedTaskListForNetworkNodeViewModel)
            {
                return CommandContext.GetContext<BaseDto>();
            }

            return null;
        }

        private BaseDto GetNetworkNodeFromServer(int networkNodeId)
        {
            // IsDeepLoad is left at its default here, unlike the other queries in this class, and
            // the first object of any type is returned.
            var queryObject = new QueryObject(DomainModel.NetworkNode);
            queryObject.Filters["Id"] = networkNodeId;
            BaseDto networkNodeDto = Service.GetEntityObjectsByQuery(queryObject).FirstOrDefault();
            return networkNodeDto;
        }
    }
}
