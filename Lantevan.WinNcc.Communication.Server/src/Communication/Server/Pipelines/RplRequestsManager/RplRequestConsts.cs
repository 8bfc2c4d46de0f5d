/*
 * Holds the record keys that RplRequestContent binds to properties, and the ACTN values ADDUSER,
 * UPDATE and DELETE that the factory uses to choose a processor.
 */
namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	public class RplRequestConsts
	{
		public const string ACTN = "ACTN";
		public const string ADDUSER = "ADDUSER";
		public const string APPID = "APPID";
		public const string CN = "CN";
		public const string CUID = "CUID";
		public const string DELETE = "DELETE";
		public const string GCRT = "GCRT";
		public const string NLID = "NLID";
		public const string NODE = "NODE";
		public const string PUID = "PUID";
		public const string RUID = "RUID";
		public const string UNIT = "UNIT";
		public const string UPDATE = "UPDATE";
		public const string USER = "USER";
		public const string USID = "USID";
	}
}
