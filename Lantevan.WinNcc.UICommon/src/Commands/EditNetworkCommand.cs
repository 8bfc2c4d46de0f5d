/*
 * Opens an editing dialog for a network. It finds, by reflection, the view model type marked for
 * editing NetworkDto and builds it over a context for a local copy of the network. That view model
 * is shown in a resizable dialog whose title follows the edited name. Edits touch only that copy,
 * and reach the network's own context through Update only when the dialog returns true.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Enums;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class EditNetworkCommand : EditObjectCommand<NetworkDto>
    {
        public EditNetworkCommand()
        {
            ParameterType = CommandParameterType.SingleValue;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Asks WPF to re-evaluate CanExecute for bound commands.
            CommandManager.InvalidateRequerySuggested();
            var assembly = Assembly.GetAssembly(typeof(ObjectOperationModelAttribute));
            // Scans every type in the assembly that declares ObjectOperationModelAttribute,
            // counting inherited attributes. It takes the first type marked with ObjectType
            // NetworkDto and OperationType Edit.
            var type = assembly.GetTypes().FirstOrDefault(candidate => candidate.GetCustomAttributes(typeof(ObjectOperationModelAttribute), true).OfType<ObjectOperationModelAttribute>().Any(attribute => attribute.ObjectType == typeof(NetworkDto) && attribute.OperationType == OperationType.Edit));
            var attr = type.GetCustomAttributes(typeof(ObjectOperationModelAttribute), false).OfType<ObjectOperationModelAttribute>().FirstOrDefault();
            // Without the attribute, a warning is logged under the Command category and no dialog
            // opens.
            if (attr == null)
            {
                WinNccLogger.WriteWarning(string.Format("Не найден тип модели вида для типа {0}", typeof(NetworkDto)), "Command");
                return;
            }
            var model = parameter as NetworkDto;
            var items = Service.GetLocalCopy(model);
            var itemContext = ContextFactory.GetCopyContext(items);
            // The view model type needs a constructor that takes the copy context, which
            // Activator.CreateInstance calls.
            var dataModel = Activator.CreateInstance(type, itemContext) as DtoObjectViewModel;
            dataModel.ViewModelTemplate = "ObjectDetailsTemplate";


            // A network with ParentId set gets the dependent-network title prefix; one without
            // gets the trusted-network prefix. The name is appended directly after the prefix.
            var dlgTitle = model.ParentId.HasValue ? Resources.DependentNetworkProperties : Resources.TrustedNetworkProperties;
            var page = new EditObjectDialogPageViewModel()
            {
                ContextView = dataModel,
                MinWidth = 800,
                MinHeight = 600,
                Size = new Size(800, 600),
                CanResize = true,
                ShowMaximizeButton = true,
                ShowMinimizeButton = false,
                ShowGradientBackground = true,
                DialogTitle = dlgTitle + model.Name,
                Icon = ResourceHelper.GetResource<ImageSource>(attr.ImageName),
            };

            page.AcceptCommand.IsVisible = true;
            ((page.ContextView) as DtoObjectViewModel).PropertyChanged += (s, e) =>
            {
                page.DialogTitle = dlgTitle + ((((page.ContextView) as DtoObjectViewModel).Context.Value) as NamedDto).Name;
            };
            var res = DialogService.ShowDialog(page);
            if (res == true)
            {
                // Update passes the edited copy to the context of the original model. On false or
                // null the copy is not written back.
                var context = ContextFactory.GetContextForDto(model);
                context.Update(items);
            }
        }
    }
}
