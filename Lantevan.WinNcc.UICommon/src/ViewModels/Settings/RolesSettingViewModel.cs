/*
 * Settings section for editing a role's permission level, special symbol and extra properties
 * through a modal dialog. SetPermissionLevelCommand passes an AppliedTaskElement to
 * ExecuteCommand. ExecuteCommand fetches the matching unlicensed AppliedTaskDto from the service,
 * builds a registration DTO from the element and wraps it in a view model. It then shows that view
 * model in a dialog page. The element is overwritten with the edited values only when the dialog
 * returns true; on cancel it keeps its old values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Settings
{
    [SettingsProperties("Settings", "Roles", "AddingRolesToNetworkNodesAfterCreation", DisplayIndex = 1,
        TemplateName = "RolesSettingsSectionTemplate", SettingsType = SettingsType.AppliedTasks | SettingsType.AppliedTasks)]
    public class RolesSettingViewModel : SettingsViewModel
    {
        #region Constructor

        public RolesSettingViewModel(SettingsType settingsType)
            : base(settingsType)
        {
            HelpTopicIdentifier = "Setting_Host_Roles.htm";

            SetPermissionLevelCommand = new DelegateCommand {ExecuteDelegate = ExecuteCommand};
        }

        #endregion

        public DelegateCommand SetPermissionLevelCommand { get; private set; }

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private IDialogService DialogService
        {
            get { return ModelsFactory.Container.Resolve<IDialogService>(); }
        }

        private DialogPageViewModel CreateDialogPageViewModel(DtoObjectViewModel view, string taskName)
        {
            var dialogViewModel = new DialogPageViewModel
            {
                ContextView = view,
                Size = new Size(400, 300),
                DialogTitle = string.Format(Properties.Resources.RoleProperties, taskName),
                SizeToContent = SizeToContent.Height,
                CanResize = false,
                ShowMaximizeButton = false
            };
            // OK stays disabled while the view is null or reports validation errors, so a true
            // dialog result always comes from a valid view.
            dialogViewModel.OkCommand.CanExecuteDelegate = o =>
                                                           view != null && !view.GetValidationErrors().Any();

            dialogViewModel.OkCommand.ExecuteDelegate = o =>
            {
                dialogViewModel.SetDialogResut(true);
            };

            return dialogViewModel;
        }

        private AppliedTaskRegistrationDto CreateDtoModel(AppliedTaskDto task, AppliedTaskElement model)
        {
            var dtoModel = ModelsFactory.Container.Resolve<AppliedTaskRegistrationDto>();
            dtoModel.AppliedTaskId = task.Id;
            dtoModel.PermissionLevel = model.Value;
            dtoModel.SpecialSymbol = model.SpecialSymbol;
            dtoModel.AdditionalProperties = model.AdditionalProperties;
            dtoModel.AppliedTask = task;

            // A security officer role with no stored extra properties gets an OperationMode entry
            // of "P", so its dialog opens with a value already set.
            if (model.AdditionalProperties == null && task.Code == AppliedTaskNumber.CommunicationSecurityOfficerRole)
            {
                dtoModel.AdditionalProperties = new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>
                    {
                        { 
                            AppliedTaskRegistrationPropertyName.OperationMode,
                            new StringMetadata("P")
                        }
                    };
            }

            return dtoModel;
        }

        private DtoObjectViewModel CreateViewModel(AppliedTaskDto task, AppliedTaskRegistrationDto dtoModel)
        {
            // When the task code has an additional-properties descriptor, its ViewModel type is
            // created by reflection over a copy context of the DTO. Otherwise a plain list view
            // model is used. A descriptor type that is not a DtoObjectViewModel gives null here,
            // and OK then stays disabled.
            var properties = task.Code.GetAppliedTaskRegistrationAdditionalProperties();

            return properties != null
                ? Activator.CreateInstance(properties.ViewModel, ContextFactory.GetCopyContext(dtoModel)) as DtoObjectViewModel
                : new AppliedTaskRegistrationInListViewModel(ContextFactory.GetContextForDto(dtoModel));
        }

        private void ExecuteCommand(object parameter)
        {
            // Any other parameter type, including null, makes the command do nothing.
            var model = parameter as AppliedTaskElement;

            if (model == null)
                return;

            var query = new QueryObject(DomainModel.AppliedTask, false, false);

            // Single throws unless exactly one task has the element's code and empty license
            // attributes. For example, two unlicensed tasks with the same code raise an exception
            // here, and so does none.
            var task = ViewModel.service.GetEntityObjectsByQuery(query)
                .OfType<AppliedTaskDto>()
                .Single(m => m.Code == model.TaskCode && m.GetLicenseObjectAttributes().IsEmpty());

            var dtoModel = CreateDtoModel(task, model);
            DtoObjectViewModel view = CreateViewModel(task, dtoModel);

            var viewModel = CreateDialogPageViewModel(view, task.Name);
            var result = DialogService.ShowDialog(viewModel);
            // ShowDialog returns a nullable bool. Both cancel (false) and closing without a result
            // (null) leave the element untouched.
            if (result == false || result == null) return;

            UpdateAppliedTaskProperties(view, model);
        }

        private void UpdateAppliedTaskProperties(DtoObjectViewModel view, AppliedTaskElement model)
        {
            // ResetPermission runs before PermissionLevel is read, so anything it changes is
            // included in the copy below.
            var roleView = view as VpnCoorinatorAppliedTaskRegistrationViewModel;
            if (roleView != null)
                roleView.ResetPermission();

            model.Value = view.Context.Proxy.PermissionLevel;
            model.SpecialSymbol = view.Context.Proxy.SpecialSymbol;

            var registrationViewModel = view as AppliedTaskRegistrationViewModel;
            if (registrationViewModel != null)
            {
                // A new dictionary replaces the element's previous extra properties. Each dynamic
                // value is stored as string metadata through ToString.
                model.AdditionalProperties = new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>();
                foreach (var p in registrationViewModel.DynamicPropertiesDictionary)
                    model.AdditionalProperties.Add(p.Key, new StringMetadata { Value = p.Value.ToString() });
            }
            else
            {
                // The element receives the proxy's own dictionary reference, not a copy.
                model.AdditionalProperties = view.Context.Proxy.AdditionalProperties;
            }
        }

    }
}
