/*
 * Declares a parameterless Verify that yields a sequence of ImportErrorDescription values.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
  public interface IImportConflictVerifier
  {
    IEnumerable<ImportErrorDescription> Verify();
  }
}
