/*
 * Success and Failure build a new instance on each access, so changing one result never affects
 * another.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	public class SendDpiResponse
	{
		[DataMember]
		public bool IsSuccessful { get; set; }

		public static SendDpiResponse Failure
		{
			get { return new SendDpiResponse {IsSuccessful = false}; }
		}

		public static SendDpiResponse Success
		{
			get { return new SendDpiResponse {IsSuccessful = true}; }
		}
	}
}
