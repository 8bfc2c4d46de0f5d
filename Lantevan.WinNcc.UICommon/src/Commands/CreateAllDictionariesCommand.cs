/*
 * Runs dictionary creation for client nodes in two asynchronous stages that are linked by request
 * ids. Executing the command sends a conflict check and stores its id. A matching completion event
 * then reads the conflicts, may show them to the user, and goes on to node selection. The node
 * list comes from the service, minus nodes that take part in Error or Warning conflicts. Whether
 * the user confirms a selection or uses the whole-list button, a CreateDictionariesRequest is sent
 * and its id is recorded, so a later DictionariesCreation event can set shouldExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда, запускающая создание словарей для всех Клиентских Узлов.
	/// </summary>
	public class CreateAllDictionariesCommand : MassOperationWithNetworkNodesCommand
	{
		private IEnumerable<int> networkNodesIds;

		/// <summary>
		/// Запускает команду.
		/// </summary>
		/// <param name="parameter">Объект, содержащий необходимую информацию о создаваемой команде.</param>
		protected override void ExecuteCommand(object parameter)
		{
			if (ClientGlobalParams.IsInterfaceBlocked)
			{
				ShowMessageBoxAboutBlockedUI();
				return;
			}
			// ClientNodeDuplicate and RawDataForCoordinatorNodes conflicts are left out of this
			// check.
			var request = new CheckConflictsRequest
			{
				ConflictsToExclude = new[] { ConflictTypeNumber.ClientNodeDuplicate, ConflictTypeNumber.RawDataForCoordinatorNodes }
			};
			// The id is stored before the request is sent, so OnProgressChanged can match the
			// completion event of this exact request.
			requestId = request.RequestId;
			StartOperation();
			// If sending fails, OnOperationDone is paired with the StartOperation call above
			// before the exception is rethrown.
			try
			{
				Service.CheckConflicts(request);
			}
			catch
			{
				OnOperationDone();
				throw;
			}
		}

		/// <summary>
		/// Отдает признак возможности запуска команды.
		/// </summary>
		/// <param name="parameter">Объект, содержащий необходимую информацию о создаваемой команде.</param>
		/// <returns>Признак возможности запуска команды.</returns>
		protected override bool CanExecuteCommand(object parameter)
		{
			return ClientGlobalParams.IsOwnNetworkCreated;
		}

		/// <summary>
		/// Вызывает событие изменения этапа обработки длительной операции.
		/// </summary>
		/// <param name="sender">Отправитель события.</param>
		/// <param name="args">Аргументы события.</param>
		protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
		{
			// Only the completed state of this command's own conflict check passes; events from
			// other requests and intermediate states skip this block.
			if(args.RequestId == requestId && args.WorkState == WorkState.WorkCompleted && args.OperationType == LongRunningOperationType.CheckConflicts)
			{
				OnOperationDone();
				var conflicts = Service.GetConflicts();
				if(conflicts.Any())
				{
					// When conflicts exist, creation continues only if the dialog returns true;
					// false or null stops here.
					var presenter = new ConflictsDialogPageViewModel(ConflictCheckType.Dictionary,
						ConflictCheckReasonType.DictionaryCreate);
					((ConflictsViewModel)presenter.ContextView).InitConflicts(conflicts);
					var dialog = DialogService.CreateDialog(presenter);
					var result = dialog.ShowDialog(presenter);
					if (result == true)
					{
						CreateAllDictionaries();
					}
				}
				else
				{
					CreateAllDictionaries();
				}
			}
			/*
			 * Запрос на создание словарей отправляется перед закрытием диалога со списком узлов.
			 * Диалог закрывается, только когда в ответ на открытие соединения отдалось SynchronizationEntered, а это событие клиент получает
			 * после логического завершения всех ответов на запрос.
			 * Поэтому достаточно просто поставить признак, что соединение завершилось, и диалог можно закрывать.
			 */
			if(args.RequestId == createDictionariesRequestId && !shouldExecute && args.OperationType == LongRunningOperationType.DictionariesCreation)
			{
				shouldExecute = true;
			}
		}

		private void CreateAllDictionaries()
		{
			if (ClientGlobalParams.IsInterfaceBlocked)
			{
				ShowMessageBoxAboutBlockedUI();
				return;
			}
			networkNodesIds = Service.GetNetworkNodeIdsForCreateDictionaries();
			if(!networkNodesIds.Any())
			{
				DialogService.ShowMessageBox(Resources.noNetworkNodesForWhichDictionariesHaveToBeCreated, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}
			// Nodes in Error or Warning conflicts are removed. For example, ids {1,2,3} with node
			// 2 in a Warning conflict leave {1,3}; if no ids remain, a message is shown and
			// nothing is sent.
			var nodesWithBlockingConflicts = GetNodesWithBlockingConflicts();
			networkNodesIds = networkNodesIds.Except(nodesWithBlockingConflicts);
			if (!networkNodesIds.Any())
			{
				DialogService.ShowMessageBox(Resources.beforeCreationDictionariesResolveConflictsAndRawData, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}
			// A cancelled dialog yields an empty sequence, which CreateDictionariesForNodes treats
			// as nothing to do.
			var nodesToCreateDictionaries = ShowNodesSelectionDialog(nodesWithBlockingConflicts);
			CreateDictionariesForNodes(nodesToCreateDictionaries);
		}

		private DelegateCommand CreateDelegateCommandForAllNodes(ICollectionViewModel view)
		{
			// Each update of the view's collection makes WPF re-evaluate CanExecute for the
			// dialog's commands.
			view.CollectionUpdated += (obj, args) => { CommandManager.InvalidateRequerySuggested(); };
			var command = new DelegateCommand
			{
				ExecuteDelegate = obj =>
				{
					if (ClientGlobalParams.IsInterfaceBlocked)
					{
						ShowMessageBoxAboutBlockedUI();
						return;
					}
					// Sends every id in networkNodesIds, regardless of selection. DialogResult is
					// set to false so that ShowNodesSelectionDialog returns an empty sequence and
					// no second request follows.
					var request = new CreateDictionariesRequest();
					request.AddRange(networkNodesIds);
					createDictionariesRequestId = request.RequestId;
					shouldExecute = false;
					((Window)obj).DialogResult = false;
					Service.CreateDictionaries(request);
				},
				Name = Resources.createForCompleteList,
				UseDoubleMargin = true
			};
			return command;
		}

		private void CreateDictionariesForNodes(IEnumerable<NetworkNodeDto> nodes)
		{
			// An empty selection sends nothing and leaves createDictionariesRequestId and
			// shouldExecute unchanged.
			if (!nodes.Any())
			{
				return;
			}
			var request = new CreateDictionariesRequest();
			request.AddRange(nodes.Select(x=>x.Id));
			createDictionariesRequestId = request.RequestId;
			shouldExecute = false;
			Service.CreateDictionaries(request);
		}

		private IEnumerable<int> GetNodesWithBlockingConflicts()
		{
			// Only Error and Warning severities block a node; each participant id appears once
			// thanks to Distinct.
			var nodesWithConflictsIds = Service.GetConflicts().Where(x => x.ConflictType.ConflictSeverity == ConflictSeverity.Error ||
																   x.ConflictType.ConflictSeverity == ConflictSeverity.Warning)
													.SelectMany(x => x.Participants,
													(x, y) => y.Id).Distinct();
			return nodesWithConflictsIds;
		}

		private void InitializePresenter(ICollectionViewModel view, DialogPageViewModel presenter)
		{
			presenter.OkCommand.Name = Resources.create;
			presenter.DialogTitle = Resources.creationOfDictionaries;
			// Index 0 puts the whole-list command ahead of the dialog's other commands.
			presenter.Commands.Insert(0, CreateDelegateCommandForAllNodes(view));
			presenter.ShowMaximizeButton = true;
			presenter.CanResize = true;
			presenter.HelpTopicIdentifier = "Creating_Host_Links.htm";
			presenter.DialogIdentifier = "C2170752-EE33-4AB0-B790-25B63429AD9E";
		}

		private void InitializeView(MassOperationWithNetworkNodesViewModel view, IEnumerable<int> nodesWithConflicts)
		{
			view.CommonFilterText = Resources.showNodesForWhichDictionariesHaveCreated;
			view.OperationDescription = Resources.selectNodesForWhichDictionariesHaveToBeCreated;
			view.OverlayText = Resources.thereAreNoNodesForWhichDictionariesHaveToBeCreated;
			view.ShowCommonFilter = false;
			view.Icon = ResourceHelper.GetResource<ImageSource>("imgDictionaries");
			var summaryQueryObject = new QueryObject
			{
				TargetType = DomainModel.NetworkNode,
				IsDeepLoad = false
			};
			// Loads shallow network nodes of the own network whose SummaryKeyInfoState is
			// NotFormed.
			summaryQueryObject.Filters["Network.Id"] = Service.GetOwnNetwork().Id;
			summaryQueryObject.Filters["SummaryKeyInfoState"] = SummaryKeyInfoState.NotFormed;
			view.RemoveAllDataLoaders();
			view.AddDataLoader(new QueryObjectDataLoader<NetworkObjectDto, QueryObject> { Query = summaryQueryObject });
			// Items that are not NetworkNodeDto always pass; nodes are hidden when their id is in
			// the blocking-conflict list.
			view.Filter = (dtoModel) =>	{
				var node = dtoModel as NetworkNodeDto;
				if (node == null)
				{
					return true;
				}
				return !nodesWithConflicts.Contains(dtoModel.Id);
			};
		}

		private IEnumerable<NetworkNodeDto> ShowNodesSelectionDialog(IEnumerable<int> nodesWithBlockingConflicts)
		{
			var view = CreateView();
			var presenter = CreatePresenter(view);
			InitializeView(view, nodesWithBlockingConflicts);
			InitializePresenter(view, presenter);
			var dialogResult = DialogService.ShowDialog(presenter);
			if(dialogResult != true)
			{
				return Enumerable.Empty<NetworkNodeDto>();
			}
			// Reached only when the dialog returns true; the selected items are cast to
			// NetworkNodeDto lazily, when the result is enumerated.
			return view.SelectedItems.Cast<NetworkNodeDto>();
		}

		/// <summary>
		/// Stays Guid.Empty until the first creation request; OnProgressChanged compares event ids
		/// against it.
		/// </summary>
		private Guid createDictionariesRequestId = Guid.Empty;
	}
}
