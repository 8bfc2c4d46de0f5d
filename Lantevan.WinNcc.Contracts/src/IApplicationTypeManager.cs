/*
 * Queries applications by task code: the highest used version, two support checks and a property
 * list; implementations must be disposed.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts
{
    public interface IApplicationTypeManager : IDisposable
    {
        Application GetHighestUsedVersion(AppliedTaskNumber appliedTaskNumber);
        bool IsSupported(AppliedTaskNumber appliedTaskNumber);
        bool IsSupportedEx(AppliedTaskNumber appliedTaskNumber);
        IList<Application> GetRestApplicationProperties();
    }
}
