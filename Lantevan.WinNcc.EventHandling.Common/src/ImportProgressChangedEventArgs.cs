/*
 * Carries import progress as a bare current index, with nothing else.
 */
using System;

namespace Lantevan.WinNcc.EventHandling.Common
{
	public class ImportProgressChangedEventArgs : EventArgs
	{
		public int CurrentIndex { get; set; }
	}
}
