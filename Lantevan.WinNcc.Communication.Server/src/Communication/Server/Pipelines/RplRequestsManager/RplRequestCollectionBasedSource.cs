/*
 * Supplies request records from an in-memory sequence, returning the same sequence it was given.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	public class RplRequestCollectionBasedSource : IRplRequestSource
	{
		private readonly IEnumerable<string> records;

		public RplRequestCollectionBasedSource(IEnumerable<string> records)
		{
			this.records = records;
		}

		public IEnumerable<string> GetRecords()
		{
			return records;
		}
	}
}
