/*
 * Builds an export of a Network as FileContainer items, raising progress and message events, and
 * exposes a creator count per network plus its entity repository.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.NetworkExport
{
  public interface INetworkExportBuilder : IDisposable
  {
    event EventHandler<ConversionProgressChangedEventArgs> CreationStepCompleted;

    event EventHandler<MessageEventArgs> ExportMessageGenerated;

    IEntityRepository EntityRepository { get; }

    IEnumerable<FileContainer> CreateExport(Network trustedNetwork);

    int GetCreatorsCount(Network trustedNetwork);
  }
}
