/*
 * Supplies the current local machine time through ITimeServer.
 */
using System;

namespace Lantevan.WinNcc.Core
{

	public class TimeServer : ITimeServer
	{
		public DateTime Now
		{
			get
			{
				return DateTime.Now;
			}
		}
	}
}
