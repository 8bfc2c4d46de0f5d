/*
 * Sends one stored software update to a set of network nodes as an envelope. The constructor
 * stores the request and wraps a base envelope wrapper in a notifying one. The base wrapper shares
 * this class's repository and uses services resolved from the service locator. Process looks the
 * recipients up again by id, loads the update container by its id, builds the envelope, and then
 * disposes the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.Contracts.Interfaces;
using Unity;

namespace Lantevan.WinNcc.Wrappers
{
  public class SoftwareUpdateDistributionWrapper: IDisposable
  {
    public SoftwareUpdateDistributionWrapper(IEntityRepository repository, IOperationProgressNotifier notifier, 
      IEnumerable<NetworkNode> recipients, int softwareUpdateId, SoftwareUpdateType updateType, DateTime updateTime,
      bool shouldRestartAfterUpdate)
    {
      this.repository = repository;
      this.recipients = recipients;
      this.updateType = updateType;
      this.softwareUpdateId = softwareUpdateId;
      this.updateTime = updateTime;
      this.shouldRestartAfterUpdate = shouldRestartAfterUpdate;

      var envelopeBuilder = ServiceLocator.Current.Resolve<IEnvelopeBuilder>();
      var envelopeLogger = ServiceLocator.Current.Resolve<IEnvelopeLogger>();
      var journalRepository = ServiceLocator.Current.Resolve<IJournalRepository>();
      
      // Progress reporting goes through the notifier layer, and the envelope itself is built by
      // the base wrapper around it.
      this.envelopeBuilder = new EnvelopeWrapperWithNotification(notifier, new EnvelopeWrapperBase(repository,
        ServiceLocator.Current.Resolve<INodeInformationService>(), envelopeBuilder, envelopeLogger, journalRepository));
    }

    public void Process()
    {
      // Only the ids of the passed nodes are used; the envelope is built for the entities the
      // repository returns, and ToList runs the query before the container is opened.
      var recipientsToEnvelope = repository.GetNetworkNodesByIdList(recipients.Select(item => item.Id)).ToList();

      IFileManager fileManager = new FileManager();
      var store = new SoftwareUpdateStore(fileManager);
      using (var container = store.LoadContext(softwareUpdateId, repository))
      {
        envelopeBuilder.CreateSoftwareUpdateEnvelope(container, recipientsToEnvelope, updateTime, 
          shouldRestartAfterUpdate, updateType);
        // Forces a collection of generations 0 through 2 while the container is still open, right
        // after the envelope is built.
        GC.Collect(2);
      }
    }
    
    public void Dispose()
    {
      // Disposes the repository given to the constructor, so this wrapper owns it and callers
      // should not use it after disposal.
      repository.Dispose();
    }

    private readonly EnvelopeWrapperWithNotification envelopeBuilder;
    private readonly IEnumerable<NetworkNode> recipients;
    private readonly IEntityRepository repository;
    private readonly bool shouldRestartAfterUpdate;
    private readonly int softwareUpdateId;
    private readonly DateTime updateTime;
    private readonly SoftwareUpdateType updateType;
  }
}
