/*
 * Lets the user pick exactly one uploaded software update for the wizard, and upload or delete
 * update files from the same list. The constructor creates a checkable SoftwareUpdateDto
 * collection, and InitUpdates gives it a loader and two commands. Delete sends a request through
 * the service and keeps the returned id. OnEventsOccured reloads the list when an event with that
 * id reports a deleted software update, and OnProgressChanged reloads it when a SaveSoftwareUpdate
 * operation completes. BeforeMoveToNextPage stores the chosen update in the shared context and
 * clears the checks on the node page.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
    /// <summary>
    /// Модель представления для страницы мастера для обновления ПО
    /// </summary>
    public class UpdateAppsWizardPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        private Guid requestId;

        /// <summary>
        /// Хэш код для событий где формируется вывод списка узлов
        /// чтобы не вызывать обновление 
        /// </summary>
        private const string HashCodeStringForNodes = "9849AE22-B2FC-449F-9399-6183B126421B";

        /// <summary>
        /// Значение, указывающее возможность перехода на следующую страницу
        /// </summary>
        private bool allowNext = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        public UpdateAppsWizardPageViewModel()
        {
            this.HelpTopicIdentifier = "Updating_Software.htm";

            this.PageTitle = Resources.SelectSoftwareUpdateForSendingToNodes;
            this.Description = Resources.LoadFileWithExtensionLzhWhichContainsSoftwareUpdate;
            this.PageIcon = ResourceHelper.GetResource<ImageSource>("imgUpdateSoft");
            this.IsPageChangesPermanent = true;
            this.ViewModelTemplate = "UpdateAppsWizardPageTemplate";

            // The updates are held in a copy context created by ContextFactory.
            this.Updates = new CollectionViewModel<SoftwareUpdateDto>(ContextFactory.GetCopyContext(null), null);
            this.Updates.UseCheckingBehavior = true;
            this.AllowNext = true;
            this.InitUpdates();
        }

        /// <summary>
        /// Переход на след. экран возможен только если выбрана 1 запись
        /// </summary>
        public override bool AllowNext
        {
            get
            {
                // Exactly one update must be selected. For example, 0 or 2 selected gives false
                // and 1 gives true. Notification fires only when the result changes.
                var callback = this.Updates.SelectedItemsCount == 1;
                if (this.allowNext != callback)
                {
                    this.allowNext = callback;
                    this.Notify("AllowNext");
                }

                return this.allowNext;
            }
            set
            {
                // Whatever is set here is recomputed from the selection count on the next read.
                this.allowNext = value;
                this.Notify("AllowNext");
            }
        }

        /// <summary>
        /// Представление для коллекции обновлений
        /// </summary>
        public CollectionViewModel<SoftwareUpdateDto> Updates { get; private set; }

        /// <summary>
        /// Действия, которые выполняются перед переходом на следующую страницу
        /// </summary>
        public override void BeforeMoveToNextPage()
        {
            (this.PageContext as SoftwareUpdateWizardContextDtoModel).SelectedSoftwareUpdate =
                this.Updates.SelectedItem.GetContext<BaseDto>().Value as SoftwareUpdateDto;
            // When the next page is the node page, its checked nodes are cleared, so each choice
            // of update starts node selection from nothing checked.
            if (this.NextPage is ShowNetworkNodesForUpdateWizardPageViewModel)
            {
                (this.NextPage as ShowNetworkNodesForUpdateWizardPageViewModel).NetworkNodes.ClearCheckedItems();
            }
        }

        /// <summary>
        /// Выполняется при наступлении события
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="args">Аргументы события</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Only events tied to this page's latest delete request are handled. Events from other
            // requests are ignored.
            if (args.RequestId == this.requestId)
            {
                // Проверяем, что в событии есть удаление обновления ПО
                if ((from object sel in args.EventsData
                     select sel)
                            .OfType<CompositeObjectEventData>()
                            .Any(arg =>
                                arg.EntityType == DomainModel.SoftwareUpdate &&
                                arg.EventType == DomainEventType.Deleted))
                {
                    // The reload runs only when at least one CompositeObjectEventData in the event
                    // reports a SoftwareUpdate as Deleted.
                    this.Updates.NeedsRefresh = true;
                }
            }
        }

        /// <summary>
        /// Выполняется при изменении прогресса
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="args">Аргументы события</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // The list reloads after any SaveSoftwareUpdate operation reaches WorkCompleted, so a
            // newly saved update appears. Intermediate progress states are ignored.
            if (args.OperationType == LongRunningOperationType.SaveSoftwareUpdate
                && args.WorkState == WorkState.WorkCompleted)
            {
                this.Updates.NeedsRefresh = true;
            }
        }

        /// <summary>
        /// Инициализация коллекции представлений для обновлений
        /// </summary>
        private void InitUpdates()
        {
            this.Updates.ShowColumnsContextMenu = false;
            this.Updates.ShowItemsContextMenu = false;
            this.Updates.AddDataLoader(new GetSoftwareUpdateLoader());
            // Every call returns the same constant string, whatever the items are.
            this.Updates.GetHashStringDelegate = () => HashCodeStringForNodes;
            // The command order is upload first, then delete.
            this.Updates.Commands = new List<ICommand>
            {
                new LoadUpdateAppToServerCommand
                {
                    AutomationId = "DownloadUpdateFile", 
                    Name = Resources.DownloadUpdateFile
                }, 
                new DelegateCommand
                {
                    AutomationId = "DeleteUpdateFile", 
                    Name = Resources.delete,
                    ExecuteDelegate = o =>
                    {
                        var msgBox = new MessageBoxViewModel()
                        {
                            Caption = Resources.SoftwareUpdateViPNetNetwork,                            
                            Message = Resources.SelectedSoftwareUpdateFileIsDeleted,
                            YesButtonText = Resources.delete,
                            NoButtonText = Resources.cancel,
                        };
                        // The result is a nullable bool. Closing without pressing a button gives
                        // null, and null or false both skip the deletion.
                        var callback = CustomMessageBox.Show(msgBox, 400d);

                        // Проверяем, что пользователь нажал на кнопку "Да". 
                        if (callback.HasValue && callback.Value)
                        {
                            // All selected updates are deleted in one request. Its id replaces any
                            // earlier one, so only events from the latest delete cause
                            // OnEventsOccured to reload the list.
                            this.requestId =
                                ViewModel.service.DeleteObjects(this.Updates.SelectedItems.Cast<BaseDto>().ToList());
                        }
                    },
                    CanExecuteDelegate = o => this.Updates.SelectedItemsCount != 0
                }
            };
        }
    }
}
