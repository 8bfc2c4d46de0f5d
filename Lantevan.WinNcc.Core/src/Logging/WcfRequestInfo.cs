/*
 * Reads and writes a request Guid stored in a RequestExtension on the current WCF operation, so
 * every access within one operation shares one value.
 */
using System;
using System.ServiceModel;

namespace Lantevan.WinNcc.Core.Logging
{
	public class WcfRequestInfo : IRequestInfo
	{
		public Guid RequestId
		{
			get
			{
				if (RequestExtension == null)
				{
					return Guid.Empty;
				}

				return RequestExtension.RequesId;
			}
			set
			{
				if (RequestExtension != null)
				{
					RequestExtension.RequesId = value;
				}
			}
		}

		private static RequestExtension RequestExtension
		{
			get
			{
				// Outside any WCF operation there is nowhere to store the id, so RequestId then
				// reads Guid.Empty and its setter drops the value.
				if (OperationContext.Current == null)
				{
					return null;
				}

				RequestExtension extension = OperationContext.Current.Extensions.Find<RequestExtension>();
				if (extension == null)
				{
					extension = new RequestExtension();
					OperationContext.Current.Extensions.Add(extension);
				}

				return extension;
			}
		}
	}
}
