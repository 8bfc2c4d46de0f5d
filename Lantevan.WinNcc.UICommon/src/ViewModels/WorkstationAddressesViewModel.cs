using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Представление на адреса рабочих станций
    /// </summary>
    public class WorkstationAddressesViewModel : NetworkNodeAddressesViewModel
    {
        #region Fields

        /// <summary>
        /// Является ли рабочая станция шлюзом
        /// </summary>
        bool isGateway;

        #endregion

        #region Constructors

        /// <summary>
        ///     Инициализирует новый экземпляр класса
        ///     <see cref="WorkstationAddressesViewModel" />.
        /// </summary>
        /// <param name="context">Модель представления</param>
        public WorkstationAddressesViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "WorkstationAddressesTemplate";
            // Only these properties count as changes that make the page dirty; IsGateway and
            // SelectedName are not among them.
            CheckIsDirty = () => ChangedProperties.Any(s => new[] { "DnsNames", "IPAddresses", "SMTPAddress", "UseDnsNames", "MftpAddress", "IPAddressServerId" }.Contains(s));
            ShowCoordinators = new DelegateCommand { ExecuteDelegate = SetCoordinator };
            // A zero or negative id means no address server is set, so the coordinator is not
            // loaded and IsGateway stays false.
            if (SelectedId > 0)
            {
                IsGateway = ContextFactory.GetContext(SelectedId, DomainModel.Coordinator).Proxy.IsGateway;
            }
        }

        #endregion

        #region Other Properties

        /// <summary>
        /// Является ли рабочая станция шлюзом
        /// </summary>
        public bool IsGateway
        {
            get
            {
                return isGateway;
            }
            set
            {
                isGateway = value;
                Notify("IsGateway");
            }
        }

        /// <summary>
        /// Возвращает или задает id выбранного IP-сервера
        /// </summary>
        public int SelectedId
        {
            get
            {
                return DtoProxy.IPAddressServerId;
            }
            set
            {
                // Zero is ignored, so a selection can never be cleared through this setter, though
                // the change is still notified.
                if (value != 0)
                    DtoProxy.IPAddressServerId = value;

                Notify("SelectedId");
            }
        }

        /// <summary>
        /// Возвращает или задает имя выбранного IP-сервера
        /// </summary>
        public string SelectedName
        {
            get
            {
                return DtoProxy.IPAddressServerName;
            }
            set
            {
                DtoProxy.IPAddressServerName = value;
                Notify("SelectedName");
            }
        }

        /// <summary>
        /// Возвращает CommandKernel на отображение окна с выбором координаторов
        /// </summary>
        public DelegateCommand ShowCoordinators
        {
            get;
            private set;
        }

        #endregion

        #region Common Private Members

        /// <summary>
        /// Задает координатор
        /// </summary>
        private void SetCoordinator(object o)
        {
            var chooseQo = new Contracts.QueryObjects.QueryObject
            {
                TargetType = DomainModel.Coordinator
            };

            // The dialog lists only coordinators in the workstation's own network.
            chooseQo.Filters["Network.Id"] = DtoProxy.NetworkId;

            // The current selection is excluded, so the dialog offers the other coordinators; with
            // no address server set, the id is 0 and none is excluded.
            chooseQo.Filters.AddProperty("Id", SelectedId, Contracts.Enumerations.FilterOperator.NotEquals);

            var viewmodel = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(Context)
                {
                    QueryOfDefaultDataLoader = chooseQo,
                    OperationDescription = Resources.SelectCoordinator,
                    //выключаем дефолтный шаблон с селектором.
                    //т.к. здесь он не нужен, тут и так можно выбирать только одзначные объекты
                    ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
                };

            // Data is loaded before the columns delegate and selection mode are assigned.
            viewmodel.Refresh();

            viewmodel.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
            viewmodel.SelectionMode = DataGridSelectionMode.Single;

            var dialogviewmodel = new DialogPageViewModel { ContextView = viewmodel };

            dialogviewmodel.OkCommand.Name = Resources.Choose;
            dialogviewmodel.StatusView = viewmodel.StatusView;
            // Ok, Return and double-click all go through this command, so none of them can confirm
            // the dialog without a selected row.
            dialogviewmodel.OkCommand.CanExecuteDelegate = e => viewmodel.SelectedItemsCount > 0;

            viewmodel.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialogviewmodel.OkCommand));

            viewmodel.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogviewmodel.OkCommand));

            var dialogservice = ModelsFactory.Container.Resolve<IDialogService>();
            bool? dialogresult;

            // Cancel or a closed dialog yields false or null and leaves the current coordinator
            // unchanged.
            if ((dialogresult = dialogservice.ShowDialog(dialogviewmodel)) == true && dialogresult != null)
            {
                var target = (CoordinatorDto)viewmodel.SelectedItem.GetContext<BaseDto>().Value;

                // Id, name and gateway flag are all taken from the same chosen coordinator so the
                // three stay consistent.
                SelectedId = target.Id;

                SelectedName = target.Name;

                IsGateway = target.IsGateway;
            }
        }

        #endregion
    }
}
