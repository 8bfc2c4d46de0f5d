/*
 * Wraps IEnvelopeWrapper calls with progress and error notification. For directories and keys, it
 * first collects target nodes from the requested network groups and adds the nodes listed
 * explicitly in the request. It reports the node count, checks the transport catalog and loads two
 * KCA dictionaries into the shared CrlContainer singleton. It then sends to non-coordinator nodes
 * and afterwards to coordinators, in parallel batches, and clears the singleton in a finally
 * block. A failure for one node is logged and reported without stopping the others. The
 * single-envelope methods forward the call, report any error and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.Envelopes;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Wrappers
{
   public class EnvelopeWrapperWithNotification
   {
      private readonly IEnvelopeWrapper envelopeWrapper;
      private readonly IOperationProgressNotifier notifier;
      private int progressCount;
      /// <summary>
      /// With the send-to-all flag, a node qualifies if its state is any of these five. Without it,
      /// only ReadyToSend qualifies.
      /// </summary>
      private static readonly SummaryKeyInfoState[] statuses = { SummaryKeyInfoState.NotAccepted, SummaryKeyInfoState.Delivered, SummaryKeyInfoState.ReadyToSend, SummaryKeyInfoState.Sent, SummaryKeyInfoState.Accepted };

      public EnvelopeWrapperWithNotification(IOperationProgressNotifier notifier, IEnvelopeWrapper envelopeWrapper)
      {
         this.notifier = notifier;
         this.envelopeWrapper = envelopeWrapper;
      }

      public void CreateDirectoriesAndKeysEnvelope(DictionaryRequest request)
      {
         DictionaryNodeDto[] nodes = GetNodesToSend(request.NetworkGroups, request.SendToNodesWithAnySummaryKeyInfoStateExceptNotReadyToSend, request.ToList());
         // The start is announced with the full node count, so per-node progress ends at
         // nodes.Length.
         notifier.NotifyAboutOperationStarted((uint)nodes.Length, null);
         try
         {
            CheckTransportCatalog();
            // This must run before sending, because GetMaxDegreeOfParallelism reads the dictionary
            // sizes from the singleton.
            FillKeyCreationContext();

            List<DictionaryNodeDto> nodesToSend = nodes.Where(node => !IsCoordinator(node)).ToList();
            // Parallel.ForEach blocks until every batch ends, so all coordinators below are sent
            // only after every other node.
            SendEnvelopeBatches(request, nodesToSend.SplitInBatches());

            List<DictionaryNodeDto> coordinatorNodesToSend = nodes.Where(node => IsCoordinator(node)).ToList();
            SendEnvelopeBatches(request, coordinatorNodesToSend.SplitInBatches());
         }
         finally
         {
            ClearKeyCreationContext();
         }
         // Reached even when single nodes failed, since SendEnvelope swallows their errors. It is
         // skipped if CheckTransportCatalog or the dictionary loading throws.
         notifier.NotifyAboutOperationCompleted();
      }

      public EnvelopeInformation CreateExportEnvelope(FileContainer exportFile, NetworkNode recipient)
      {
         notifier.NotifyAboutOperationStarted(1);
         EnvelopeInformation envelopeInformation;
         try
         {
            envelopeInformation = envelopeWrapper.CreateExportEnvelope(exportFile, recipient);
         }
         catch (Exception ex)
         {
            notifier.NotifyAboutError(ex);
            throw;
         }
         // Completion is reported only on success. On failure the error is reported and rethrown.
         notifier.NotifyAboutOperationCompleted();

         return envelopeInformation;
      }

      public void CreateReceiptEnvelopeFile(NetworkNodeInfo recipientNodesInfo, string envelopeName, EnvelopeEventStatus envelopeEventStatus, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck, EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket)
      {
         notifier.NotifyAboutOperationStarted(1);
         try
         {
            envelopeWrapper.CreateReceiptEnvelopeFile(recipientNodesInfo, envelopeName, envelopeEventStatus, envelopeCommandType, envelopeKind);
         }
         catch (Exception ex)
         {
            notifier.NotifyAboutError(ex);
            throw;
         }
         notifier.NotifyAboutOperationCompleted();
      }

      /// <summary>
      /// Unlike the other methods, this one announces neither start nor completion; only errors go
      /// to the notifier.
      /// </summary>
      public void CreateSoftwareUpdateEnvelope(FileContainer update, IEnumerable<NetworkNode> recipients, DateTime updateTime, bool shouldRestartAfterUpdate, SoftwareUpdateType updateType)
      {
         try
         {
            envelopeWrapper.CreateSoftwareUpdateEnvelope(update, recipients, updateTime, shouldRestartAfterUpdate, updateType);
         }
         catch (Exception ex)
         {
            notifier.NotifyAboutError(ex);
            throw;
         }
      }

      private static void CheckTransportCatalog()
      {
         // Resolves a fresh wrapper and disposes it, separate from the injected envelopeWrapper.
         using (IEnvelopeWrapper envelopeWrapper = ServiceLocator.Current.Resolve<IEnvelopeWrapper>())
         {
            envelopeWrapper.CheckTransportCatalog();
         }
      }

      private static bool IsCoordinator(DictionaryNodeDto node)
      {
         DomainModel model = node.DomainModel;
         return model == DomainModel.Coordinator;
      }

      private bool CanSendDirectoriesAndKeysToNode(NetworkNode node, bool sendToAllNetworkGroupsNodes)
      {
         if (sendToAllNetworkGroupsNodes)
         {
            return statuses.Contains(node.SummaryKeyInfoState);
         }
         return node.SummaryKeyInfoState == SummaryKeyInfoState.ReadyToSend;
      }

      private void ClearKeyCreationContext()
      {
         CrlContainer.Instance.P7sOwnNetwork = null;
         CrlContainer.Instance.P7sTrustedNetwork = null;
      }

      private void FillKeyCreationContext()
      {
         using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
         {
            // KCA dictionary content of type 1 goes to the own-network slot and type 2 to the
            // trusted-network slot.
            byte[] p7sOwnNetwork = repository.GetKcaDictionaryContentByType(1);
            byte[] p7sTrustedNetwork = repository.GetKcaDictionaryContentByType(2);
            CrlContainer.Instance.P7sOwnNetwork = p7sOwnNetwork;
            CrlContainer.Instance.P7sTrustedNetwork = p7sTrustedNetwork;
            repository.Save();
         }
      }

      /// <summary>
      /// Adds the sizes of both dictionaries, counting null as zero. Over 5 MiB (5,242,880 bytes)
      /// sending is sequential, otherwise one batch per processor. Example: 4,000,000 + 1,500,000 =
      /// 5,500,000 bytes gives 1.
      /// </summary>
      private int GetMaxDegreeOfParallelism()
      {
         int maxDegreeOfParallelism = Environment.ProcessorCount;
         int dictionaryFileLength = 0;
         if (CrlContainer.Instance.P7sOwnNetwork != null)
         {
            dictionaryFileLength += CrlContainer.Instance.P7sOwnNetwork.Length;
         }
         if (CrlContainer.Instance.P7sTrustedNetwork != null)
         {
            dictionaryFileLength += CrlContainer.Instance.P7sTrustedNetwork.Length;
         }
         if (dictionaryFileLength > 1024 * 1024 * 5) //если плохая передача из-за размера словарей, то шлем последовательно
         {
            maxDegreeOfParallelism = 1;
         }
         return maxDegreeOfParallelism;
      }

      private IEnumerable<NetworkGroup> GetNetworkGroups(List<NetworkGroupDto> networkGroups, IEntityRepository repository)
      {
         // An empty group list returns an empty array without querying the repository.
         if (!networkGroups.Any())
         {
            return new NetworkGroup[0];
         }
         return repository.GetNetworkGroupsByIdList(networkGroups.Select(x => x.Id));
      }

      private IEnumerable<DictionaryNodeDto> GetNodeDtos(IEnumerable<int> nodesIds, IEnumerable<NetworkGroup> groups)
      {
         // A node in several groups appears more than once here. First picks any copy, which is
         // fine because only Id, Name and DomainModel are read.
         NetworkNode[] nodes = groups.SelectMany(x => x.NetworkNodes).ToArray();
         foreach (int nodeId in nodesIds)
         {
            // A match always exists here, because the ids were taken from these same groups'
            // nodes.
            NetworkNode networkNode = nodes.First(x => x.Id == nodeId);
            yield return new DictionaryNodeDto
            {
               Id = networkNode.Id,
               Name = networkNode.Name,
               DomainModel = networkNode.GetDomainModel()
            };
         }
      }

      private DictionaryNodeDto[] GetNodesToSend(List<NetworkGroupDto> networkGroups, bool sendToAllNetworkGroupsNodes, List<DictionaryNodeDto> networkNodes)
      {
         using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
         {
            IEnumerable<NetworkGroup> groups = GetNetworkGroups(networkGroups, repository);
            // Keeps nodes whose state passes the filter, drops duplicate ids and removes ids
            // already listed in the request. Example: group nodes 1, 2, 2, 3 with node 3 not
            // qualifying and node 2 listed gives just {1}.
            IEnumerable<int> nodesIds = groups.SelectMany(x => x.NetworkNodes).Where(x => CanSendDirectoriesAndKeysToNode(x, sendToAllNetworkGroupsNodes)).Select(x => x.Id).Distinct().Except(networkNodes.Select(x => x.Id));

            // ToArray runs inside the using, so the lazy GetNodeDtos and group queries are
            // enumerated while the repository is still open.
            return GetNodeDtos(nodesIds, groups).Union(networkNodes).ToArray();
         }
      }

      private void NotifyAboutEvents()
      {
         IEventsCache eventsDataCache = ServiceLocator.Current.Resolve<IEventsCache>();
         // Drains the events cached so far and forwards them once per finished batch.
         notifier.NotifyAboutEvents(eventsDataCache.PopEventsData().ToList());
      }

      /// <summary>
      /// Errors are logged and reported but not rethrown, so one failing node doesn't stop its
      /// batch or the others.
      /// </summary>
      private void SendEnvelope(DictionaryRequest request, DictionaryNodeDto dictionaryNodeDto)
      {
         try
         {
            using (IEnvelopeWrapper envelopeWrapper = ServiceLocator.Current.Resolve<IEnvelopeWrapper>())
            {
               envelopeWrapper.CreateDirectoriesAndKeysEnvelope(dictionaryNodeDto.Id, request.UpdateTime, request.DelayUpdate);
            }
         }
         catch (Exception ex)
         {
            WinNccLogger.WriteError(ex, "SendEnvelopes");
            notifier.NotifyAboutError(ex);
         }
         finally
         {
            // Interlocked is used because SendEnvelope runs on several threads at once. Running in
            // finally, the counter advances for failed nodes too.
            notifier.NotifyAboutOperationProgress(dictionaryNodeDto.Name, (uint)Interlocked.Increment(ref progressCount));
         }
      }

      private void SendEnvelopeBatches(DictionaryRequest request, List<List<DictionaryNodeDto>> batches)
      {
         int maxDegreeOfParallelism = GetMaxDegreeOfParallelism();
         ParallelOptions po = new ParallelOptions
         {
            MaxDegreeOfParallelism = maxDegreeOfParallelism
         };
         // Batches run concurrently up to the computed degree, while the nodes inside one batch
         // are sent one after another.
         Parallel.ForEach(batches, po, delegate(List<DictionaryNodeDto> batch)
         {
            batch.ForEach(delegate(DictionaryNodeDto dictionaryNodeDto)
            {
               SendEnvelope(request, dictionaryNodeDto);
            });
            NotifyAboutEvents();
         });
      }
   }
}
