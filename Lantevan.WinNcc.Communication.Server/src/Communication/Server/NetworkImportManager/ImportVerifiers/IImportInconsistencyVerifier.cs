/*
 * Mirrors the conflict verifier's shape: a parameterless Verify yielding ImportErrorDescription
 * values, so implementations take their input from their own state.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
  /// <summary>
  /// Интерфейс недостоверностей импорта.
  /// </summary>
  public interface IImportInconsistencyVerifier
  {
    IEnumerable<ImportErrorDescription> Verify();
  }
}
