/*
 * Supplies records as a sequence of strings through GetRecords.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
  public interface IRplRequestSource
  {
    IEnumerable<string> GetRecords();
  }
}
