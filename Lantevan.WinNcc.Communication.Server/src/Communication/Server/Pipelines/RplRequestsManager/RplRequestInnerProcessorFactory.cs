/*
 * Chooses the processor for a request by its ACTN value: ADDUSER, UPDATE and DELETE map to their
 * processors, and an empty ACTN maps to the new-network-node processor. The four processors are
 * created once in the static constructor and the same instances serve every call; any other ACTN
 * value throws RplRequestException.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts.Exceptions;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	internal static class RplRequestInnerProcessorFactory
	{
		private static readonly IDictionary<string, RplRequestBaseInnerProcessor> processers;

		static RplRequestInnerProcessorFactory()
		{
			processers = new Dictionary<string, RplRequestBaseInnerProcessor>
				{
					{ RplRequestConsts.ADDUSER, new RplRequestInnerProcessorForAddUser() },
					{ RplRequestConsts.UPDATE, new RplRequestInnerProcessorForUpdate() },
					{ RplRequestConsts.DELETE, new RplRequestInnerProcessorForDeleteUser() },
					{ string.Empty, new RplRequestInnerProcessorForNewNetworkNode() }
				};
		}

		public static RplRequestBaseInnerProcessor GetProcessor(RplRequestContent rplRequestContent)
		{
			RplRequestBaseInnerProcessor queryProcessor;

			if (!processers.TryGetValue(rplRequestContent.Actn, out queryProcessor)) {
				throw new RplRequestException(string.Format(Resources.NotFoundHandlerForRplQueryFieldACTN, rplRequestContent.Actn));
			}

			return queryProcessor;
		}
	}
}
