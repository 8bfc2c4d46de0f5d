using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Sends dictionaries and keys to nodes of the own network. Execution starts a conflict check,
	/// ignoring two conflict types, and stores its request id. OnProgressChanged waits for that
	/// check to complete, then ends the operation. If the service reports no nodes to send to, it
	/// shows a message; otherwise it builds the selection dialog. The dialog loads nodes without
	/// blocking conflicts and network groups, and offers two sends: to every filtered row, or
	/// through OK to the selected items. The additionalParametersView field links dialog creation
	/// to the OK handler, which reads the update time and delay from it.
	/// </summary>
	public class SendDictionaryAndKeyUpdatesToAllNetworkNodesCommand : MassOperationWithNetworkNodesCommand
	{
		/// <summary>
		/// Used both as the dialog title and as the caption of the confirmation boxes.
		/// </summary>
		private readonly string dialogCaption = Resources.SendDictionaryAndKey;
		/// <summary>
		/// Replaced by a new instance each time the dialog is built, so every dialog starts with
		/// fresh update parameters.
		/// </summary>
		private DictionaryAndKeyUpdatesViewModel additionalParametersView;

		protected override bool CanExecuteCommand(object parameter)
		{
			// The command is available only after the own network has been created.
			return ClientGlobalParams.IsOwnNetworkCreated;
		}

		protected override void ExecuteCommand(object parameter)
		{
			if (ClientGlobalParams.IsInterfaceBlocked)
			{
				ShowMessageBoxAboutBlockedUI();
				return;
			}

			var checkConflictsRequ = new CheckConflictsRequest
			{
				ConflictsToExclude = new[] { ConflictTypeNumber.ExportedNodesWithoutAppliedTask, ConflictTypeNumber.SetDnsSegmentsForDnsServers }
			};

			// The id is stored before the request is sent, so OnProgressChanged can recognise this
			// check's progress events.
			requestId = checkConflictsRequ.RequestId;

			StartOperation();

			try
			{
				Service.CheckConflicts(checkConflictsRequ);
			}
			catch
			{
				// If sending the check fails, the operation started above is ended before
				// rethrowing, so it is not left running.
				OnOperationDone();
				throw;
			}
		}

		protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
		{
			// Events from other requests, unfinished states or other operation types are ignored.
			if (!IsCheckConflictsDone(args))
			{
				return;
			}

			OnOperationDone();

			// When no node can receive dictionaries or keys, a message replaces the dialog.
			if (!Service.ExistsNodesForKeysAndDirectoriesSending())
			{
				DialogService.ShowMessageBox(Resources.NoDictionaryAndKeyForSent, Resources.ApplicationTitle,
											 MessageBoxButton.OK);
				return;
			}

			ShowSendDialog();
		}

		private DelegateCommand CreateDelegateCommandForAllItems(ICollectionViewModel view, DictionaryAndKeyUpdatesViewModel updatesViewModel)
		{
			// Re-queries CanExecute whenever the list changes, so the send-to-list button's
			// enabled state follows the filtered row count and busy flag.
			view.CollectionUpdated += (sender, args) => CommandManager.InvalidateRequerySuggested();

			var command = new DelegateCommand
			{   
				ExecuteDelegate = obj =>
				{
					if (ShowAcceptMessasgeBox(Resources.SendDictionaryAndkeysToAllNetworkNodesInList))
					{
						var requ = new DictionaryRequest
						{
							UpdateTime = updatesViewModel.UpdateTime,
							DelayUpdate = updatesViewModel.DelayUpdate
						};

						// Every row that passes the current filter is sent, not just the selected
						// ones. Rows are DtoObjectViewModel wrappers unwrapped through
						// Context.Value, and only network nodes are kept.
						requ.AddRange(view.GetFilteredObjects().OfType<DtoObjectViewModel>().Select(node => node.Context.Value).OfType<NetworkNodeDto>()
							.Select(x => new DictionaryNodeDto
							{
								Id = x.Id,
								Name = x.Name,
								InnerNetworkIdentifier = x.InnerNetworkIdentifier,
								DomainModel = x.DomainType
							}));

						// After sending, the window given as the command parameter is closed with
						// DialogResult false.
						Service.SendDictionariesAndKeysToNetworkNodes(requ);
						((Window)obj).DialogResult = false;
					}
				},
				Name = Resources.SendToList,
				UseDoubleMargin = true,
				CanExecuteDelegate = arg => view.GetFilteredObjects() != null && view.Count > 0 && !view.IsBusy
			};

			return command;
		}

		private HashSet<int> GetConflictNodeIds()
		{
			IEnumerable<ConflictDto> conflicts = Service.GetConflicts();
			// The ids of nodes with a blocking conflict are passed to the node loader.
			return ConflictsViewModel.GetNodesIdsWithBlockingConflict(conflicts).ToHashSet();
		}

		private void InitializePresenter(ICollectionViewModel view, DialogPageViewModel presenter)
		{
			var updatesViewModel = ((MassOperationWithNetworkNodesViewModel)view).AdditionalParametersView as DictionaryAndKeyUpdatesViewModel;
			presenter.DialogTitle = dialogCaption;

			// Inserting at index 0 places the send-to-list command ahead of the presenter's other
			// commands.
			presenter.Commands.Insert(0, CreateDelegateCommandForAllItems(view, updatesViewModel));

			presenter.OkCommand.ExecuteDelegate = param =>
			{
				if (!ShowAcceptMessasgeBox(Resources.SendDictionaryAndkeysToSelectedNetworkNodes))
				{
					return;
				}

				// With no selection, nothing is sent, but the dialog still closes with result
				// true.
				if (view.SelectedItems != null)
				{
					var requ = new DictionaryRequest
					{
						UpdateTime = additionalParametersView.UpdateTime,
						DelayUpdate = additionalParametersView.DelayUpdate
					};

					requ.AddRange(view.SelectedItems.OfType<NetworkNodeDto>()
						.Select(x => new DictionaryNodeDto
						{
							Id = x.Id,
							Name = x.Name,
							InnerNetworkIdentifier = x.InnerNetworkIdentifier,
							DomainModel = x.DomainType
						}));

					requ.SendToNodesWithAnySummaryKeyInfoStateExceptNotReadyToSend = ((MassOperationWithNetworkNodesViewModel)view).CommonFilter;
					// Selected network groups travel in the same request as the selected nodes.
					requ.NetworkGroups = view.SelectedItems.OfType<NetworkGroupDto>().ToList();

					Service.SendDictionariesAndKeysToNetworkNodes(requ);
				}

				presenter.SetDialogResut(true);
			};

			presenter.OkCommand.Name = Resources.Send;

			presenter.ShowMaximizeButton = true;
			presenter.CanResize = true;
			presenter.HelpTopicIdentifier = "Sending_Keys_Host_Links.htm";
			presenter.DialogIdentifier = "40BC1EDF-3707-4D60-86DE-FC52E55235AA";
		}

		private void InitializeView(MassOperationWithNetworkNodesViewModel view)
		{
			view.CommonFilterText = Resources.ShowNodesWhichDictonaryAndKeysAlreadySent;
			view.OperationDescription = Resources.SelectNodesForSendDictionaryAdnKeys;
			view.HelpText = Resources.ListDisplaysNetworkNodesToWhichToSendDictionaryAndKeys;
			view.Icon = ResourceHelper.GetResource<ImageSource>("imgEnvelope");
			view.OverlayText = Resources.NodesToWhichToSendDirectoriesOrKeysThatNotFound;
		}

		private bool IsCheckConflictsDone(WorkProgressChangedEventArgs args)
		{
			return args.RequestId == requestId
			&& args.WorkState == WorkState.WorkCompleted
			&& args.OperationType == LongRunningOperationType.CheckConflicts;
		}

		private void SetColumnsForNodesInGroup(DtoObjectViewModel dtoObjectViewModel)
		{
			// The cast relies on every row created by this view being a
			// NetworkNodeInListViewModelBase.
			var nodeViewModel = (NetworkNodeInListViewModelBase)dtoObjectViewModel;

			nodeViewModel.SetColumnDelegate = columns =>
			{
				foreach (var column in columns)
				{
					// Columns get three states: four are hidden, three are visible, and all others
					// are invisible.
					if (new[] { "InnerNetworkId", "NetworkNodeAddress", "ReadableLastStateChange", "ObjectDescription" }.Contains(column.Name))
					{
						column.SetHiddenState();
					}
					else if (new[] { "NodeType", "ObjectName", "ReadableSummaryKeyInfoState" }.Contains(column.Name))
					{
						column.SetVisibleState();
					}
					else
					{
						column.SetInvisibleState();
					}
				}
			};
		}

		private bool ShowAcceptMessasgeBox(string message)
		{
			var mbvm = new MessageBoxViewModel
			{
				IsCancelButtonVisible = false,
				IsYesButtonVisible = true,
				IsNoButtonVisible = true,
				Caption = dialogCaption,
				Message = message
			};
			var result = CustomMessageBox.Show(mbvm, 400d);

			// Only an explicit Yes returns true; No or a closed box (null) returns false.
			if (result.HasValue && result.Value == true)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		private void ShowSendDialog()
		{
			var conflictData = GetConflictNodeIds();

			int ownNetworkId = Service.GetOwnNetwork().Id;

			var view = CreateView();

			// The view's default loaders are replaced by two: nodes of the own network without the
			// conflict ids, and network groups, both with BooleanFilter set.
			view.RemoveAllDataLoaders();
			view.AddDataLoader(new NodesForSendingDataLoader(ownNetworkId, conflictData) { BooleanFilter = true });
			view.AddDataLoader(new NetworkGroupsForKeysAndDirectoriesDataLoader() { BooleanFilter = true });

			view.SetViewModelPropertiesDelegate += SetColumnsForNodesInGroup;

			additionalParametersView = new DictionaryAndKeyUpdatesViewModel();

			// This must be set before InitializePresenter runs, because that method reads it back
			// from the view.
			view.AdditionalParametersView = additionalParametersView;
			view.ShowAdditionalParameters = true;

			var presenter = CreatePresenter(view);

			InitializeView(view);
			InitializePresenter(view, presenter);

			DialogService.ShowDialog(presenter);
		}
	}
}
