/*
 * Data-contract journal categories, audit or envelope, with Undefined as the zero default.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum JournalCategory : int
	{
		[EnumMember] Undefined = 0,
		[EnumMember] Audit = 1,
		[EnumMember] Envelope = 2
	}
}
