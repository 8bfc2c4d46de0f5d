/*
 * Imports user-to-node registrations. Every row of [Import].UserList is read into memory first,
 * and then each row is registered in its own transaction. From the row's node identifier the code
 * parses the network number and the node's identifier within that network. From the user
 * identifier it parses the user's identifier within that network. It looks up the user and the
 * node, has the node register the user, and sets the row's open flag on the result. A failure on
 * one row is reported and the remaining rows still run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Конвертер открытия работы пользователей на узлах.
	/// </summary>
	[TempExportConvertionDescription("ForRegisteredUsersOfNetworkNodes", "ForRegisteredUsersOfNetworkNodes")]
	internal class UserRegistrationOnNodeConverter : BaseConverter
	{
		/// <summary>
		/// One imported row: the identifier strings read from Id_Abn and Id_NO, and the parsed Open
		/// flag.
		/// </summary>
		private class RegistrationInfo
		{
			public bool IsOpen { get; set; }
			public string NodeId { get; set; }
			public string UserId { get; set; }
		}

		/// <summary>
		/// Filled by ReadDataFromDb and then walked by DoWork; entries are only appended.
		/// </summary>
		private readonly List<RegistrationInfo> registrationInfos = new List<RegistrationInfo>();

		public UserRegistrationOnNodeConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
			: base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
		{ }

		public override void DoWork()
		{
			// All rows are loaded and the reader is closed before any registration starts, so no
			// registration transaction is opened while the import reader is open.
			ReadDataFromDb();
			foreach (var registrationInfo in registrationInfos)
			{
				RegisterUserOnNode(registrationInfo);
			}
		}

		/// <summary>
		/// Выполняет чтение данных из базы.
		/// </summary>
		private void ReadDataFromDb()
		{
			using (var connection = OpenConnection())
			using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
			{
				// Rows come in descending Main order, and registrations are applied in that same
				// order.
				command.CommandText = @"SELECT Id_Abn,Id_NO,[Open],Main FROM [Import].UserList ORDER BY  Main DESC";
				// An exception stops reading, but rows already added stay in the list and are
				// still registered by DoWork.
				try
				{
					using (var reader = command.ExecuteReader())
					{
						var id_AbnCol = reader.GetOrdinal("Id_Abn");
						var id_NOCol = reader.GetOrdinal("Id_NO");
						var openCol = reader.GetOrdinal("Open");
						
						while (reader.Read())
						{
							var userId = reader.GetString(id_AbnCol);
							var nodeId = reader.GetString(id_NOCol);
							// Open is stored as text and converted to a flag by DosNccFieldParser.
							var isOpen = DosNccFieldParser.ConvertToBoolean(reader.GetString(openCol));
							registrationInfos.Add(new RegistrationInfo
							{
								UserId = userId,
								NodeId = nodeId,
								IsOpen = isOpen
							});
						}
					}
				}
				catch (Exception ex)
				{
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Register, ConverterMessageType.Error, ConverterObjectType.UserList, null,
															 ConverterObjectType.UserList, null, ex.Message));
					WinNccLogger.WriteError(ex, "Converter");
				}
			}
		}

		/// <summary>
		/// Регистрирует пользователя на узле сети.
		/// </summary>
		private void RegisterUserOnNode(RegistrationInfo registrationInfo)
		{
			// Each registration gets its own transaction; it is completed only on the success
			// path, so every early return and the catch leave it uncompleted.
			using (var scope = UnitOfWork.OpenInTransaction())
			{
				var nodeId = registrationInfo.NodeId;
				var userId = registrationInfo.UserId;
				try
				{
					IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();

					// The node identifier supplies the network number (arguments 0, 4, true) here,
					// and the node's identifier within that network (arguments 4, 4) further down.
					int networkNumber = DosNccFieldParser.ConvertToInteger(nodeId, 0, 4, true);
					Network network = GetNetwork(networkNumber);
					// A missing network throws here, and the catch below reports it as an error
					// for this user and node pair.
					ThrowIfNetworkIsNull(network, nodeId);

					var collectiveFactory = CreateRepositoryDependentObject<CollectiveFactory>(repository);

					// The network is attached to this repository before the factory and lookups
					// below use it.
					repository.Attach(network);

					// The user's identifier within the network comes from the user string with
					// arguments 4, 4, while the network itself comes from the node string.
					var userNetworkId = DosNccFieldParser.ConvertToInteger(userId, 4, 4);
					User user = GetNetworkObjectByNetworkAndIdentifier<User>(network.Id, userNetworkId, repository);
					if (user == null)
					{
						WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error,
																 ConverterObjectType.User, MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(userId), userId)));
						return;
					}

					var nodeNetworkId = DosNccFieldParser.ConvertToInteger(nodeId, 4, 4);
					var networkNode = GetNetworkObjectByNetworkAndIdentifier<NetworkNode>(network.Id, nodeNetworkId, repository);
					// A node that is absent and marked off in the local cache is skipped without
					// any message.
					if (networkNode == null && LocalCache.IsNetworkNodeOff(networkNumber, nodeId))
						return;
	
					// Here networkNode may still be null; the validator turns that case into a
					// warning message instead of an exception.
					var errorMessage = ValidateNetworkNodeNotNull(networkNode, nodeId);
					if (!string.IsNullOrEmpty(errorMessage))
					{
						WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Register, ConverterMessageType.Warning,
																 ConverterObjectType.User, MessageBuilder.Quote(user.Name), errorMessage));
						return;
					}

					// RegisterUser returns a collective, whose IsOn state is then set from the
					// imported Open flag before saving.
					var collective = networkNode.RegisterUser(user, collectiveFactory, repository);
					collective.IsOn = registrationInfo.IsOpen;
					repository.Save();
					scope.Complete();
					WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Register, ConverterObjectType.User,
															   String.Format(Properties.Resources.WithID, user.Name, userId), ConverterObjectType.NetworkNode,
															   String.Format(Properties.Resources.WithID, networkNode.Name, nodeId)));
				   
				}
				catch (Exception ex)
				{
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Register, ConverterMessageType.Error,
															 ConverterObjectType.UserWithIdentifier, MessageBuilder.Quote(userId),
															 ConverterObjectType.NetworkNodeWithIdentifier, MessageBuilder.Quote(nodeId)));
					WinNccLogger.WriteError(ex, "Converter");
				}
			}
		}
    }
}
