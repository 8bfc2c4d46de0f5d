/*
 * Stores one request Guid as a WCF OperationContext extension; Attach and Detach do nothing.
 */
using System;
using System.ServiceModel;

namespace Lantevan.WinNcc.Core.Logging
{
	public class RequestExtension : IExtension<OperationContext>
	{
		public Guid RequesId { get; set; }

		public void Attach(OperationContext owner)
		{
		}

		public void Detach(OperationContext owner)
		{
		}
	}
}
