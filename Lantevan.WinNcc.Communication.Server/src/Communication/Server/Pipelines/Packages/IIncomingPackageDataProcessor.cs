/*
 * Handles one IncomingPackageData per call, with the event publisher supplied as an argument.
 */
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
  public interface IIncomingPackageDataProcessor
  {
    void Process(IEventPublisher eventPublisher, IncomingPackageData package);
  }
}
