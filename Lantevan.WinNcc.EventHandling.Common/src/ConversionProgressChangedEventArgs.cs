/*
 * Carries conversion progress: the index reached, plus descriptions of the completed step and the
 * next one.
 */
using System;

namespace Lantevan.WinNcc.EventHandling.Common
{
	public class ConversionProgressChangedEventArgs : EventArgs
	{
		public string CompletedStepDescription { get; set; }
		public int CurrentIndex { get; set; }
		public string NextStepDescription { get; set; }
	}
}
