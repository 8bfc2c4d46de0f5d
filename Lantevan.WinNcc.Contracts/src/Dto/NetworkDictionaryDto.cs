/*
 * Holds one node's dictionary content as bytes, with its type, change stamp and time. Unlike its
 * siblings, it carries no DataContract attribute.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
	public class NetworkDictionaryDto
	{
		public byte[] ChangeStamp { get; set; }
		public byte[] Content { get; set; }
		public DictionaryType DictionaryType { get; set; }
		public int Id { get; set; }
		public int NetworkNodeId { get; set; }
		public DateTime Time { get; set; }

		/// <summary>
		/// Leaves out Content and ChangeStamp, so the text stays short whatever the size of the
		/// content.
		/// </summary>
		public override string ToString()
		{
			return string.Format("NodeId: {0}, Dictionary: {1}", NetworkNodeId, DictionaryType);
		}
	}
}
