/*
 * Converts rows of Import.Channels into inter-server channels between coordinators. DoWork reads
 * every row into a list of network/coordinator number pairs, disposes the reader, and then creates
 * each channel in its own transaction. Each side's coordinator is resolved through the network
 * from the local cache and then the repository. A channel is skipped without a message when a
 * missing side is marked off in the cache; any other missing side is reported as an error. Errors
 * from one channel do not stop the others, while failures outside channel creation are reported
 * and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using Resources = Lantevan.WinNcc.DosNccConverter.Properties.Resources;

namespace Lantevan.WinNcc.DosNccConverter
{
	[TempExportConvertionDescription("AboutCrossServerChannels", "AboutCrossServerChannels")]
	internal class ChannelConverter : BaseConverter
	{
		#region Fields

		/// <summary>
		/// Rows gathered by DoWork and held until the reader is closed, before any channel is
		/// created.
		/// </summary>
		private readonly List<InterseverChannelInfo> _interseverChannelInfos = new List<InterseverChannelInfo>();

		#endregion

		#region Constructors and Destructors

		public ChannelConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
			: base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
		{
		}

		#endregion

		#region Public Methods

		public override void DoWork()
		{
			var cmd = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
			cmd.CommandText = "SELECT * FROM [Import].[Channels]";
			try
			{
				using (var reader = cmd.ExecuteReader())
				{
				// Column ordinals are resolved once per reader, and all four columns are read with
				// GetString, so they must hold text.
				int firstNetwIdIndex = reader.GetOrdinal("FirstNetworkNumber");
				int firstCoordIdIndex = reader.GetOrdinal("FirstCoordinatorkNumber");
				int secondNetwIdIndex = reader.GetOrdinal("SecondNetworkNumber");
				int secondCoordIdIndex = reader.GetOrdinal("SecondCoordinatorNumber");
				while (reader.Read())
				{
					string firstNetwId = reader.GetString(firstNetwIdIndex);
					string firstCoordId = reader.GetString(firstCoordIdIndex);
					string secondNetwId = reader.GetString(secondNetwIdIndex);
					string secondCoordId = reader.GetString(secondCoordIdIndex);

					_interseverChannelInfos.Add(new InterseverChannelInfo() { FirstNetworkNumber = firstNetwId, FirstCoordinatorNumber = firstCoordId, SecondNetworkNumber = secondNetwId, SecondCoordinatorNumber = secondCoordId });
				}
				}

				// Creation starts only after the reader is disposed; each channel gets its own
				// transaction, and CreateInterServerChannel catches its own errors, so one bad row
				// does not stop the rest.
				foreach (var interseverChannelInfo in _interseverChannelInfos)
				{
					CreateInterServerChannel(interseverChannelInfo);
				}
			}
			catch (Exception ex)
			{
				// Reached by read failures or by failures opening a unit of work or repository;
				// they are reported and then rethrown to the caller.
				WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Error, 
					string.Format(Resources.FailedToConvertChannels, ex.Message), null, null));
				throw;
			}
			finally
			{
				cmd.Dispose();
			}
		}

		private void CreateInterServerChannel(InterseverChannelInfo interseverChannelInfo)
		{
			// Each channel runs in a ReadCommitted unit of work, and scope.Complete is called only
			// on the path that reaches the save.
			using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
			using(var repository = RepositoryFactory.CreateWithoutEvents())
			{
				try
				{
					var firstCoord = GetCoordinator(interseverChannelInfo.FirstNetworkNumber, interseverChannelInfo.FirstCoordinatorNumber, repository);
					var secondCoord = GetCoordinator(interseverChannelInfo.SecondNetworkNumber, interseverChannelInfo.SecondCoordinatorNumber, repository);

					// The && checks the cache only for a side that was not found. For example, a
					// missing first side marked off returns quietly, while a missing first side
					// not marked off throws below.
					var isFirstCoordOff = firstCoord == null && IsCoordinatorOff(interseverChannelInfo.FirstNetworkNumber
						, interseverChannelInfo.FirstCoordinatorNumber);
					var isSecondCoordOff = secondCoord == null && IsCoordinatorOff(interseverChannelInfo.SecondNetworkNumber,
						interseverChannelInfo.SecondCoordinatorNumber);

					if (isFirstCoordOff||isSecondCoordOff)
					{
						return;
					}
					// Reached only when no missing side is marked off, so a null here is an
					// unknown coordinator, reported by the outer catch.
					ThrowIfCoordIsNull(firstCoord, interseverChannelInfo.FirstNetworkNumber, interseverChannelInfo.FirstCoordinatorNumber);
					ThrowIfCoordIsNull(secondCoord, interseverChannelInfo.SecondNetworkNumber, interseverChannelInfo.SecondCoordinatorNumber);
					try
					{
						firstCoord.CreateInterserverChannel(secondCoord, repository, TechnicalLinkReasons.InterserverChannel);
					}
					catch (InterseverChannelConversionException e)
					{
						// If the first coordinator's network is own, its number is the own number
						// and the second side's is the external one; otherwise the reverse. The
						// warning lists the external network first.
						var ownNetworkNumber = firstCoord.Network.IsOwnNetwork ? firstCoord.NetworkNumber : secondCoord.NetworkNumber;
						var externalNetworkNumber = firstCoord.Network.IsOwnNetwork ? secondCoord.NetworkNumber : firstCoord.NetworkNumber;
						var message = string.Format(Resources.InterseverChannelConversionExceptionMessage, externalNetworkNumber, ownNetworkNumber);
						WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Create, ConverterMessageType.Warning, message, null, null));
						WinNccLogger.WriteWarning(e.Message, "Converter");
					}
					
					// Also reached after the warning above, so the unit of work is saved,
					// committed and reported either way.
					repository.Save();
					scope.Complete();
					WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.InterserverChannel,
						string.Format(Resources.BetweenCoordinators, firstCoord.Name, secondCoord.Name,
							firstCoord.InnerNetworkIdentifier,
							secondCoord.InnerNetworkIdentifier)));
				}
				catch (Exception ex)
				{
					// Any error for this channel, a missing coordinator included, is reported and
					// logged here and not rethrown, so DoWork goes on to the next channel.
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error,
						ConverterObjectType.InterserverChannel, null, ex.Message, null, null));
					WinNccLogger.WriteError(ex, "Converter");
				}
			}
		}

		/// <summary>
		/// Returns null instead of throwing. An unknown network number or any exception in the
		/// lookup is reported as a channel error and logged. The cached network is attached to the
		/// repository before the coordinator is looked up by the network's Id and the parsed number
		/// inside it.
		/// </summary>
		private Coordinator GetCoordinator(string networkNumber, string numberInsideNetwork, IEntityRepository repository)
		{
			try
			{
				var networkNumberInt = DosNccFieldParser.ConvertToInteger(networkNumber, false);
				var network = LocalCache.GetNetwork(networkNumberInt);
				ThrowIfNetworkIsNull(network, networkNumber);
				repository.Attach(network);
				var numberInsideNetworkInt = DosNccFieldParser.ConvertToInteger(numberInsideNetwork, false);
				return repository.GetCoordinatorByNumberInsideNetworkAndNetworkId(network.Id, numberInsideNetworkInt);
			}
			catch (Exception ex)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error,
					ConverterObjectType.InterserverChannel, null, ex.Message, null, null));

				WinNccLogger.WriteError(ex, "Converter");
			}
			return null;
		}

		/// <summary>
		/// Parses both numbers the same way as GetCoordinator and asks the local cache whether that
		/// coordinator is off; the caller uses it only for sides that were not found.
		/// </summary>
		bool IsCoordinatorOff(string networkNumber, string coordinatorNumber)
		{
			int networkNumberInt = Core.DosNccFieldParser.ConvertToInteger(networkNumber, false);
			int coordinatorNumberInt = Core.DosNccFieldParser.ConvertToInteger(coordinatorNumber, false);
			return LocalCache.IsCoordinatorOff(networkNumberInt, coordinatorNumberInt);
		}

		/// <summary>
		/// Turns a missing coordinator into a BusinessRuleException that carries the network and
		/// coordinator numbers for the resource message.
		/// </summary>
		private void ThrowIfCoordIsNull(Coordinator coord, string networkNumber, string coordinatorNumber)
		{
			if (coord != null)
			{
				return;
			}

			throw new BusinessRuleException(Resources.InDatabaseThereIsNoCoordinatorOfNetworkWithNumberInsideOf, networkNumber, coordinatorNumber);
		}

		/// <summary>
		/// Same as ThrowIfCoordIsNull, for a network that is not in the local cache.
		/// </summary>
		private void ThrowIfNetworkIsNull(Network network, string networkNumber)
		{
			if (network != null)
			{
				return;
			}

			throw new BusinessRuleException(Resources.InDatabaseThereIsNoNetworkWithNumber, networkNumber);
		}

		#endregion

		/// <summary>
		/// One row of Import.Channels, keeping the four numbers as their raw text.
		/// </summary>
		private class InterseverChannelInfo
		{
			#region Properties

			public string FirstCoordinatorNumber { get; set; }

			public string FirstNetworkNumber { get; set; }

			public string SecondCoordinatorNumber { get; set; }

			public string SecondNetworkNumber { get; set; }

			#endregion
		}
	}
}
