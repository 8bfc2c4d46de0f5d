/*
 * Carries the outcome of a check. Converting a result to bool yields only IsValid, ignoring
 * IsExpired and MaxCount, and a null result throws ArgumentNullException.
 */
using System;

namespace Lantevan.WinNcc.Edm
{
    public class CheckResult
    {
        public bool IsExpired { get; set; }

        public bool IsValid { get; set; }

        public int MaxCount { get; set; }
        public static implicit operator bool(CheckResult checkResult)
        {
            if (checkResult == null)
            {
                throw new ArgumentNullException("checkResult");
            }

            return checkResult.IsValid;
        }
    }
}
