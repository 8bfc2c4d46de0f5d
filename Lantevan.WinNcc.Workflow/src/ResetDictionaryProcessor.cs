/*
 * Resets dictionaries for a set of network nodes. The first Execute asks a repository for node ids
 * of the given types and passes the resulting id-to-type map to the second Execute. The second
 * resets the dictionaries in the repository and publishes a Deleted object event for each node, in
 * batches of 100. A notifier bound to the session and a fresh request id reports start, per-node
 * progress and completion, in that order. Exceptions thrown inside either overload's try block are
 * logged under "Dictionary" and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	/// Процессор для выполнения массового сброса справочников.
	/// </summary>
	public class ResetDictionaryProcessor
	{
		private readonly IServerStateService serverStateService;

		/// <summary>
		/// Number of node events per publish call in RaiseEvents; for example, 250 nodes give
		/// publishes of 100, 100 and 50.
		/// </summary>
		private const int BatchSize = 100;

		/// <summary>
		/// Конструктор процессора.
		/// </summary>
		/// <param name="serverStateService"></param>
		public ResetDictionaryProcessor(
			IServerStateService serverStateService)
		{
			this.serverStateService = serverStateService;
		}

		/// <summary>
		/// Выполнить, для работы по умолчанию.
		/// </summary>
		/// <param name="sessionId"></param>
		/// <param name="nodeTypes"></param>
		public void Execute(Guid sessionId, NetworkNodeType[] nodeTypes)
		{
			try
			{
				Dictionary<int, NetworkNodeType> nodeIdsByType;
				// This repository is disposed before the second overload opens its own, so the
				// lookup and the reset use separate repositories.
				using (var repository = RepositoryFactory.CreateWithoutEvents())
				{
					nodeIdsByType = repository.GetNetworkNodeIdsForResetDictionaries(nodeTypes);
				}
				Execute(sessionId, nodeIdsByType);
			}
			catch (Exception exception)
			{
				WinNccLogger.WriteError(exception, "Dictionary");
			}
		}

		/// <summary>
		/// Выполнить для работы на коллекции составных ключей.
		/// </summary>
		/// <param name="sessionId"></param>
		/// <param name="nodeIdsByType"></param>
		public void Execute(Guid sessionId, Dictionary<int, NetworkNodeType> nodeIdsByType)
		{
			// A new request id for each run ties the notifier and every published event batch to
			// this one operation.
			var requestId = Guid.NewGuid();

			IOperationProgressNotifier notifier = CreateNotifier(sessionId, requestId);
			// Makes the finally block send the completion notice only after the start notice has
			// gone out.
			bool started = false;
			try
			{
				using (var repository = RepositoryFactory.CreateWithoutEvents())
				{
					// An empty set returns before the start notification, and the finally block
					// then reports no completion.
					if (!nodeIdsByType.Any())
					{
						return;
					}

					// The count is the total that the progress values in RaiseEvents climb to, one
					// step per node.
					notifier.NotifyAboutOperationStarted((uint)nodeIdsByType.Count);
					started = true;

					// All dictionaries are reset in one repository call before any event is
					// raised.
					repository.ResetDictionaries(nodeIdsByType.Keys);
					RaiseEvents(sessionId, nodeIdsByType, notifier, requestId);
				}
			}
			catch (Exception exception)
			{
				// A failure in the reset or in event raising is reported to the notifier as well
				// as logged.
				notifier.NotifyAboutError(exception);
				WinNccLogger.WriteError(exception, "Dictionary");
			}
			finally
			{
				if (started)
				{
					notifier.NotifyAboutOperationCompleted(true);
				}
			}
		}

		/// <summary>
		/// Создать уведомлятор.
		/// </summary>
		private static OperationProgressNotifier CreateNotifier(Guid sessionId, Guid requestId)
		{
			return new OperationProgressNotifier(SingletonEventPublisher.Instance,
				ServiceLocator.Current.Resolve<IEventsCache>(), sessionId, requestId,
				LongRunningOperationType.ResetDictionaries);
		}

		private DomainModel ConvertNodeTypeToDomainModel(NetworkNodeType networkNodeType)
		{
			switch (networkNodeType)
			{
			case NetworkNodeType.Coordinator:
				return DomainModel.Coordinator;
			case NetworkNodeType.Workstation:
				return DomainModel.Workstation;
			case NetworkNodeType.Endpoint:
				return DomainModel.Endpoint;
			default:
				// Any other node type makes RaiseEvents throw, which ends in the caller's catch
				// block.
				throw new ArgumentException("Неопределенный тип узла.", "networkNodeType");
			}
		}

		/// <summary>
		/// Вызвать события.
		/// </summary>
		/// <param name="sessionId"></param>
		/// <param name="nodes"></param>
		/// <param name="notifier"></param>
		/// <param name="requestId"></param>
		private void RaiseEvents(Guid sessionId, Dictionary<int, NetworkNodeType> nodes,
			IOperationProgressNotifier notifier, Guid requestId)
		{
			uint progress = 0;
			var groupedEvents = new List<ObjectEventData>();
			foreach (var node in nodes)
			{
				// Progress is incremented before the notice, so the first node reports 1 and the
				// last node reports the full count.
				notifier.NotifyAboutOperationProgress(string.Empty, ++progress);
				var eventData = new ObjectEventData(node.Key, ConvertNodeTypeToDomainModel(node.Value), DomainEventType.Deleted);
				groupedEvents.Add(eventData);

				if (progress%BatchSize != 0)
				{
					continue;
				}

				// ToList passes a new list, so clearing groupedEvents afterwards leaves the
				// published batch unchanged.
				SingletonEventPublisher.Instance.RaiseEvents(sessionId, requestId, groupedEvents.ToList());
				groupedEvents.Clear();
			}

			
			// Publishes the nodes left after the last full batch; with 250 nodes, these are the
			// final 50.
			SingletonEventPublisher.Instance.RaiseEvents(sessionId, requestId, groupedEvents.ToList());
		}
	}
}
