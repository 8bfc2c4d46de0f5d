/*
 * Treats two IplirAdrRecords as equal when their GetStringValue texts match, and hashes that same
 * text so equal records hash alike.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Directories
{
	public class IplirRecordComparer : IEqualityComparer<IplirAdrRecord>
	{
		public bool Equals(IplirAdrRecord x, IplirAdrRecord y)
		{
			return x.GetStringValue() == y.GetStringValue();
		}

		public int GetHashCode(IplirAdrRecord obj)
		{
			return obj.GetStringValue().GetHashCode();
		}
	}
}
