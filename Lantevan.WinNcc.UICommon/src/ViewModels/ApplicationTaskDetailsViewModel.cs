/*
 * Builds the edit view for an applied task as a tabbed view with two tabs: the main properties and
 * a list of network nodes registered in the task. The node list is filtered by the task id from
 * DtoProxy. It is created, loaded and given its gestures and commands before it is added as a tab,
 * and then the child queries are refreshed. Afterwards, events that change registration links
 * touching this task's id make the list clear its checked items and reload.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Enums;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels;
using Lantevan.WinNcc.UICommon.Properties;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// View model свойств назначения приложения в сети
    /// </summary>
    [ObjectOperationModel("NetworkNodeRoleProperties", ImageName = "imgTasks", ObjectType = typeof(AppliedTaskDto), OperationType = OperationType.Edit)]
    public class ApplicationTaskDetailsViewModel : TabbedViewModel
    {
        /// <summary>
        /// Список сетевых узлов, использующих данное приложение в сети
        /// </summary>
        private NetworkNodesRegistredInAppliedTaskCollectionViewModel registeredNodes;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Контекст модели представления</param>
        public ApplicationTaskDetailsViewModel(IModelContext<BaseDto> context) : base(context)
        {
            // The properties tab is added first and marked selected, so it is the tab shown on
            // opening.
            AddChildView(new AppliedTaskPropertiesViewModel(context)
            {
                HelpTopicIdentifier = "Host_Roles.htm",
                Name = Resources.MainProperties, 
                Description = Resources.NetworkRoleMainProperties, 
                GroupName = Resources.General, 
                IsSelected = true
            });
           
            // InitRegisteredNodes has to run before the next line, because it assigns the
            // registeredNodes field that AddChildView receives; otherwise a null view would be
            // added.
            InitRegisteredNodes();
            AddChildView(registeredNodes);
            RefreshChildQueries();
        }

        /// <summary>
        /// Only composite association events of the registration type count, and other event data
        /// is ignored. A reload happens when any identifier in those events equals this task's id:
        /// ids {12, 40} with task id 40 trigger it, and ids {12} do not.
        /// </summary>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args) 
        { 
            //проверяем, затрагивают ли события связи сетевых узлов с данным приложением
            bool idsContainsInRegisteredNodes= args.EventsData.OfType<CompositeAssociationEventData>().
                Where(arg => arg.AssociationType == AssociationType.AppliedTaskRegistration).SelectMany(arg => arg.ObjectIdentifiers).
                Any(id => id == DtoProxy.Id);
            //если получено событие об изменении связей зарегистрированных узлов, то перезагружаем их
            if (idsContainsInRegisteredNodes)
            {
                registeredNodes.ClearCheckedItemsWithRefresh();
            }
        }

        private void InitRegisteredNodes()
        {
            // Зарегистрированные узлы
            registeredNodes = new NetworkNodesRegistredInAppliedTaskCollectionViewModel(Context, DtoProxy.Id);

            // Loads the registration links together with the node data, with deep loading turned
            // off.
            registeredNodes.QueryOfDefaultDataLoader = new QueryObject(DomainModel.AppliedTaskRegistration | DomainModel.NetworkNode, false, false){ IsDeepLoad = false };
            // Перезагрузить коллекцию зарегистрированных узлов в приложении
            registeredNodes.Refresh();

            // Enter and a left double-click both run the same additional-properties command on the
            // list.
            registeredNodes.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), new SetAppliedTasRegistrationAdditionalPropertiesCommand {CommandContext = registeredNodes.SelectedItem}, registeredNodes, string.Empty));
            registeredNodes.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), new SetAppliedTasRegistrationAdditionalPropertiesCommand {CommandContext = registeredNodes.SelectedItem}, registeredNodes, string.Empty));

            // Команды для зарегистрированных узлов...
            if (DtoProxy.Code != AppliedTaskNumber.FWServer)
            {
                // Add, properties and remove commands are offered only when the task code is not
                // FWServer, so for that task the list has no editing commands.
                registeredNodes.Commands.Add(new RegisterNodeInAppliedTaskCommand { Name = Resources.add });
                registeredNodes.Commands.Add(new SetAppliedTasRegistrationAdditionalPropertiesInNetworkNodesListCommand(DtoProxy.Id) {Name = Resources.Properties2 });
                registeredNodes.Commands.Add(new DeleteAppliedTaskRegistrationInNetworkNodesListCommand(DtoProxy.Id) { Name = Resources.Remove});
            }
        }
    }
}
