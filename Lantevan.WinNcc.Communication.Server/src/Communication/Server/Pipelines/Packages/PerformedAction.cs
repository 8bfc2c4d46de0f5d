/*
 * Holds one performed action: an identifier, the domain object type it concerns and the list of
 * related event data.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
	public class PerformedAction
	{
		public List<BaseEventData> Events { get; set; }
		public int Id { get; set; }
		public DomainModel ObjectType { get; set; }
	}
}
