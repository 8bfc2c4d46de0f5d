/*
 * Imports users from [Import].Aboname. Each row is parsed into a UserInfo whose network is looked
 * up in the local cache, and then each UserInfo is created or renamed in its own transaction. New
 * users have their name stored in the local cache under two hex keys. Every user saved
 * successfully has its id and its network id recorded. DeleteSkipped<User> is called once, after
 * all rows are processed. Bad rows and failed saves are reported and skipped without stopping the
 * rest.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Stubs.SqlServer;


namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Конвертер абонентов.
	/// </summary>
	[TempExportConvertionDescription("AboutUsers", "AboutUsers")]
	internal sealed class UsersConverter : BaseConverter
	{
		/// <summary>
		/// A parsed row. Create trims the name and replaces invalid symbols before storing it, so
		/// Name is already cleaned when ProcessUser uses it.
		/// </summary>
		private sealed class UserInfo
		{
			public int InnernetworkIdentifier { get; private set; }
			public string Name { get; private set; }
			public Network Network { get; private set; }
			public bool SignAuthority { get; private set; }

			public static UserInfo Create(int innerNetworkIdentifier, string name, Network network, bool signAuthority)
			{
				var userInfo = new UserInfo
				{
					InnernetworkIdentifier = innerNetworkIdentifier,
					Name = ObjectNameConvertor.ReplaceInvalidSymbolsInName(name.Trim()),
					Network = network,
					SignAuthority = signAuthority
				};
				return userInfo;
			}
		}

		public UsersConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
			: base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
		{ }

		public override void DoWork()
		{
			var userInfos = ReadDataFromDb();
			foreach (var userInfo in userInfos)
				ProcessUser(userInfo);
			// Called once after the loop, when AddConvertedNetworkObjectId has already been called
			// for every user saved in this pass.
			DeleteSkipped<User>(ConverterObjectType.User);
		}

		/// <summary>
		/// The leading part of the field (arguments 0, 4, true) is the network number, and the
		/// network is fetched from the local cache; the caller treats a null result as an unknown
		/// network.
		/// </summary>
		protected override Network GetNetworkFromStringField(string field)
		{
			int networkNumber = DosNccFieldParser.ConvertToInteger(field, 0, 4, true);
			return LocalCache.GetNetwork(networkNumber);
		}

		private void ProcessUser(UserInfo userInfo)
		{
			using (var scope = UnitOfWork.OpenInTransaction())
			{
				try
				{
					IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();
					var innerNetworkIdentifier = userInfo.InnernetworkIdentifier;
					// An existing user is found by network id plus identifier within the network.
					// If none exists, a new one is created below; otherwise the existing user is
					// renamed.
					User userAbonent = GetNetworkObjectByNetworkAndIdentifier<User>(userInfo.Network.Id, innerNetworkIdentifier, repository);

					// The name is made valid for this network number, so it may differ from the
					// imported name; the description step below keeps the imported one.
					string name = ObjectNameConvertor.CreateValidNameForUser(userInfo.Name.Trim(), userInfo.Network.Number);
					if (userAbonent == null)
					{
						repository.Attach(userInfo.Network);
						var userFactory = CreateRepositoryDependentObject<UserFactory>(repository);
						userAbonent = userFactory.Create(name, userInfo.Network, innerNetworkIdentifier, userInfo.SignAuthority);
						// Each cache key is the network number followed by an identifier, both as
						// four upper-case hex digits: network 18 with identifier 58 gives
						// "0012003A". One key uses CollectiveTypeIdentifier and the other uses
						// InnerNetworkIdentifier.
						var userByCollectiveKey = userAbonent.NetworkNumber.ToString("X4") + userAbonent.CollectiveTypeIdentifier.ToString("X4");
						var userByInnerNetworkKey = userAbonent.NetworkNumber.ToString("X4") + userAbonent.InnerNetworkIdentifier.ToString("X4");
						LocalCache.PutObjectNameToCacheByCollectiveIdentifier(userByCollectiveKey, name);
						LocalCache.PutObjectNameToCacheByInnerNetworkIdentifier(userByInnerNetworkKey, name);
					}
					else
						userAbonent.SetName(name, repository);

					//если в системе уже был такой объект или имя абонента в системе менялось при конвертации, то заносим имя из файла импорта в описание
					ObjectNameConvertor.SetDescriptionIfNameWasChangedDuringConvertion(userAbonent, userInfo.Name);

					// Ids are recorded only after Save returns, so a user whose save threw is not
					// recorded as converted.
					repository.Save();
					AddConvertedNetworkObjectId(userAbonent.Id);
					AddConvertedNetworkId(userInfo.Network.Id);
					scope.Complete();
					// The name is pushed only after the transaction has been completed.
					ObjectNameConvertor.PushUserOrDivisionName(name, userInfo.Network.Number);
					var objectEventProxy = new ObjectEventProxy(name, innerNetworkIdentifier.ToString(), DomainModel.User);
					WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General, ConverterObjectType.User, MessageBuilder.Quote(name), objectEventProxy));
				}
				catch (Exception ex)
				{
					WinNccLogger.WriteError(ex, "Converter");
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.User, null, ex.Message));
				}
			}
		}

		/// <summary>
		/// Вычитывает данные из таблицы Import.Aboname.
		/// </summary>
		/// <returns>Коллекция информации об абоненте.</returns>
		private List<UserInfo> ReadDataFromDb()
		{
			var userInfos = new List<UserInfo>();

			using (var connection = OpenConnection())
			using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
			{
				command.CommandText = "SELECT * FROM [Import].Aboname";
				// An exception here ends reading; users parsed before it are still returned and
				// processed.
				try
				{
					using (var reader = command.ExecuteReader())
					{
						var nameColId = reader.GetOrdinal("Name_Abn");
						var IdColId = reader.GetOrdinal("Id_Abn");
						var signColId = reader.GetOrdinal("Sign");

						while (reader.Read())
						{
							// Per-row errors are handled inside ReadRecordFromDosNcc and come back
							// as null, so one bad row does not end the loop.
							var userInfo = ReadRecordFromDosNcc(reader, nameColId, IdColId, signColId);
							if (userInfo != null)
								userInfos.Add(userInfo);
						}
					}
				}
				catch (Exception ex)
				{
					WinNccLogger.WriteError(ex, "Converter");
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Apply, ConverterMessageType.Error, ConverterObjectType.UserList,
																   null, ex.Message));
				}
			}
			return userInfos;
		}

		/// <summary>
		/// Читает данные из записи DosNcc.
		/// </summary>
		/// <param name="reader">Таблица данных из которой осуществляется вычитывание.</param>
		/// <param name="userNameColumnId">Номер колонки с наименованием абонента.</param>
		/// <param name="innerNetworkIdentifierColumnId">Номер колонки с идентификатором абонента.</param>
		/// <param name="signColumnId">Номер колонки с признаком права подписи.</param>
		/// <returns>Информация об абоненте.</returns>
		private UserInfo ReadRecordFromDosNcc(IDataRecord reader, int userNameColumnId, int innerNetworkIdentifierColumnId, int signColumnId)
		{
			try
			{
				// Id_Abn holds both the network number and the identifier within the network; both
				// are parsed from this one string.
				var innerNetworkIdentifierStr = reader.GetString(innerNetworkIdentifierColumnId);
				Network network = GetNetworkFromStringField(innerNetworkIdentifierStr);
				if (network == null)
				{
					WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error,ConverterObjectType.ImportInfo,
																null, ConverterObjectType.Network, null));
					return null;
				}

				var innerNetworkIdentifier = GetInnerNetwokIdentifierFromString(innerNetworkIdentifierStr);
				var name = reader.GetString(userNameColumnId).Trim();
				// A NULL Sign column means the user gets signing authority; otherwise the text is
				// parsed as a flag.
				var signAuthority = reader.IsDBNull(signColumnId) || DosNccFieldParser.ConvertToBoolean(reader.GetString(signColumnId));

				return UserInfo.Create(innerNetworkIdentifier, name, network, signAuthority);
			}
			catch (Exception ex)
			{
				// Any parse or lookup error for this row is logged and reported, and the row
				// yields null.
				WinNccLogger.WriteError(ex, "Converter");
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.User, null, ex.Message));
			}
			return null;
		}
	}
}
