/*
 * Reads every line of a stream into memory in the constructor, decoded with the encoding from
 * EncodingHelper, and returns those lines as request records; disposing the reader also closes the
 * given stream.
 */
using System.Collections.Generic;
using System.IO;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	public class RplRequestFileBasedSource : IRplRequestSource
	{
		private static readonly System.Text.Encoding rplEncoding = EncodingHelper.GetDictionaryEncoding();
		private readonly IList<string> records = new List<string>();

		public RplRequestFileBasedSource(Stream stream)
		{
			ReadRecords(stream);
		}

		public IEnumerable<string> GetRecords()
		{
			return records;
		}

		private void ReadRecords(Stream stream)
		{
			using (var reader = new StreamReader(stream, rplEncoding)) {
				var record = reader.ReadLine();
				while (record != null) {
					records.Add(record);
					record = reader.ReadLine();
				}
			}
		}
	}
}
