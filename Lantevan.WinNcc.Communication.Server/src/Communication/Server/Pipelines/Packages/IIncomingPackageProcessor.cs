/*
 * Processes an IncomingPackage tagged with session and request Guids; implementations must be
 * disposable.
 */
using System;

using Lantevan.WinNcc.Contracts.Packages;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
  public interface IIncomingPackageProcessor : IDisposable
  {
    void Process(Guid sessionId, Guid requestId, IncomingPackage package);
  }
}
