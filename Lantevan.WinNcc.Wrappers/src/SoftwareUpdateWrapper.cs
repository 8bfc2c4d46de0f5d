/*
 * Saves a software update file container into storage and reports the progress to a notifier. The
 * constructor rejects a null notifier or container and resolves a missing repository or events
 * cache from the service locator. Process announces one operation, saves the container, and
 * forwards the events cached during the save. Errors are reported and rethrown.
 */
using System;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Edm.Loaders;
using Unity;

namespace Lantevan.WinNcc.Wrappers
{
  public class SoftwareUpdateWrapper
  {
    public SoftwareUpdateWrapper(IEntityRepository repository, IOperationProgressNotifier notifier, IEventsCache eventsCache,
      SoftwareUpdateFileContainer fileContainer, SoftwareUpdateType? softwareUpdateType = null)
    {
      if (notifier == null)
        throw new ArgumentNullException("notifier");
      if (fileContainer == null)
        throw new ArgumentNullException("fileContainer");

      this.notifier = notifier;
      this.fileContainer = fileContainer;
      this.repository = repository ?? ServiceLocator.Current.Resolve<IEntityRepository>();
      this.eventsCache = eventsCache ?? ServiceLocator.Current.Resolve<IEventsCache>();
      this.softwareUpdateType = softwareUpdateType;
    }

    /// <summary>
    /// Resolves both the repository and the events cache from the service locator.
    /// </summary>
    public SoftwareUpdateWrapper(IOperationProgressNotifier notifier, SoftwareUpdateFileContainer fileContainer, 
      SoftwareUpdateType? softwareUpdateType) : this(null, notifier, null, fileContainer, softwareUpdateType)
    {
    }

    public void Process()
    {
      try
      {
        notifier.NotifyAboutOperationStarted(1);
        var softwareUpdateStore = new SoftwareUpdateStore(new FileManager());
        // An explicitly given type takes precedence; otherwise the container's
        // PossibleSoftwareUpdateType is used, passed as its numeric value.
        softwareUpdateStore.SaveContext((int)(softwareUpdateType ?? fileContainer.PossibleSoftwareUpdateType),
          fileContainer, repository);

        // Popping the cache hands these events to the notifier once, after the save has finished.
        var eventsData = eventsCache.PopEventsData();
        notifier.NotifyAboutEvents(eventsData);
      }
      catch (Exception e)
      {
        notifier.NotifyAboutError(e);
        throw;
      }
      finally
      {
        // Runs after success and after failure alike, so completion is always reported with true,
        // even right after NotifyAboutError.
        notifier.NotifyAboutOperationCompleted(true);
      }
    }

    private readonly IEventsCache eventsCache;
    private readonly SoftwareUpdateFileContainer fileContainer;
    private readonly IOperationProgressNotifier notifier;
    private readonly IEntityRepository repository;
    private readonly SoftwareUpdateType? softwareUpdateType;
  }
}
