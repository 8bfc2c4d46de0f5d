/*
 * Base for converting steps that need the network named in the license. GetOwnNetwork looks the
 * network up by the license's network number. Any exception is logged and reported as an
 * own-network creation error, and null is returned, so callers must handle a null network.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using System;
using Lantevan.WinNcc.DosNccConverter.Properties;

namespace Lantevan.WinNcc.DosNccConverter
{
	internal abstract class BaseOwnNetworkService : BaseConvertingStep
	{
		#region Constructors and Destructors

		protected BaseOwnNetworkService(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache)
			: base(winNccConnectionString, licenseContainer, localCache)
		{
		}

		#endregion

		#region Methods

		protected Network GetOwnNetwork()
		{
			try
			{
				return GetNetwork(LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber);
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Converter");
				this.WriteMessage(this.MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error,
					ConverterObjectType.OwnNetwork, null, ex.Message, null, null));
			}
			return null;
		}

		#endregion
	}
}
