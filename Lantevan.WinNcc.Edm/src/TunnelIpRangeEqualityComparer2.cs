/*
 * Compares TunnelIPRange values by LeftIP and RightIP, applying the same rules as
 * TunnelIpRangeEqualityComparer.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Edm
{
	internal class TunnelIpRangeEqualityComparer2 : IEqualityComparer<TunnelIPRange>
	{
		public bool Equals(TunnelIPRange tunnelRangeFirst, TunnelIPRange tunnelRangeSecond)
		{
			// Single-address case: both RightIP are null and the LeftIP values are equal, which
			// also holds when both LeftIP are null.
			if ((tunnelRangeFirst.RightIP == null) && (tunnelRangeSecond.RightIP == null) && (tunnelRangeFirst.LeftIP == tunnelRangeSecond.LeftIP))
			{
				return true;
			}
			// Full-range case: both LeftIP are set and both ends are equal.
			if ((tunnelRangeFirst.LeftIP != null) && (tunnelRangeSecond.LeftIP != null) && (tunnelRangeFirst.LeftIP == tunnelRangeSecond.LeftIP) && (tunnelRangeFirst.RightIP == tunnelRangeSecond.RightIP))
			{
				return true;
			}
			return false;
		}

		public int GetHashCode(TunnelIPRange tunnelRange)
		{
			// Hashes RightIP + LeftIP when both are set, LeftIP alone when only it is set, and
			// returns 0 otherwise, so values that are equal hash alike.
			if (tunnelRange.RightIP != null && tunnelRange.LeftIP != null)
			{
				return (tunnelRange.RightIP + tunnelRange.LeftIP).GetHashCode();
			}

			if (tunnelRange.RightIP == null && tunnelRange.LeftIP != null)
			{
				return tunnelRange.LeftIP.GetHashCode();
			}

			return 0;
		}
	}
}
